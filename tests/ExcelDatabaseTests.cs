/*
 * Queries people.xls through ExcelDatabase, where each sheet appears as a table named after the
 * sheet plus "$". The tests check column naming with and without a header row, and a parameterised
 * lookup through a reader.
 */
using System.Data;
using Xunit;

namespace GALRIVAN.Databases.Tests
{
	/// <summary>
	/// people.xls has one sheet, People: a header row (Name, Age) and the rows Ann 31, Bob 42, Cid 27.
	/// </summary>
	public class ExcelDatabaseTests
	{
		/// <summary>
		/// xUnit builds a new instance for every fact, so setting Header to false in one test
		/// leaves the others with a header row.
		/// </summary>
		private readonly ExcelDatabase excel = new ExcelDatabase("people.xls");

		[Fact]
		public void HeaderRowNamesTheColumns()
		{
			// The brackets are needed because the table name contains "$".
			DataTable table = excel.ExecuteDataSet("SELECT * FROM [People$]", CommandType.Text, 30, "People").Tables[0];
			Assert.Equal("Name", table.Columns[0].ColumnName);
			Assert.Equal("Age", table.Columns[1].ColumnName);
			Assert.Equal(3, table.Rows.Count);
			Assert.Equal("Ann", table.Rows[0]["Name"]);
		}

		[Fact]
		public void WithoutHeaderTheColumnsAreNumberedAndTheFirstRowIsData()
		{
			// Header is set before the first query, which is when the workbook is read.
			excel.Header = false;
			DataTable table = excel.ExecuteDataSet("SELECT * FROM [People$]", CommandType.Text, 30, "People").Tables[0];
			Assert.Equal("F1", table.Columns[0].ColumnName);
			Assert.Equal("F2", table.Columns[1].ColumnName);
			// The 4 rows are the header row, now read as data, plus Ann, Bob and Cid.
			Assert.Equal(4, table.Rows.Count);
			Assert.Equal("Name", table.Rows[0]["F1"]);
		}

		[Fact]
		public void ReaderFindsTheRowThatMatchesAParameter()
		{
			using(IDataReader reader = excel.ExecuteReader(CommandType.Text, "SELECT Age FROM [People$] WHERE Name = @name", excel.GetParameter("name", DbType.String, "Bob")))
			{
				Assert.True(reader.Read());
				// Age comes back as a double, so 42 is compared as 42.0.
				Assert.Equal(42.0, reader.GetDouble(0));
				Assert.False(reader.Read());
			}
		}
	}
}
