// Stand-in for System.Data.OleDb: OLE DB is Windows only, so these classes hand on to the SQLite
// file that an OLE DB connection string's "Data Source" names; "Provider" is ignored. No stored
// procedures, no output parameters. Stands in for the Jet provider's Excel workbooks too: when the
// "Extended Properties" name Excel, Open reads the workbook with ExcelDataReader into an in-memory
// SQLite database, read only.
using System.Data.Common;
using System.IO;
using System.Text;
using ExcelDataReader;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType { VarChar, Char, Boolean, Date, Decimal, Double, Guid, Integer, VarWChar, WChar }

	public class OleDbConnection : SqliteConnection
	{
		private readonly string dataSource;
		private readonly bool excel;
		private readonly bool header;

		static OleDbConnection()
		{
			// .xls workbooks are written in code pages that .NET doesn't register by itself.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			dataSource = (string)builder["Data Source"];
			string extended = builder.TryGetValue("Extended Properties", out object value) ? (string)value : "";
			excel = extended.Contains("Excel", StringComparison.OrdinalIgnoreCase);
			header = !extended.Contains("HDR=No", StringComparison.OrdinalIgnoreCase);
			ConnectionString = "Data Source=" + (excel ? ":memory:" : dataSource);
		}

		/// <summary>
		/// A workbook is shown as Jet shows it: one table a sheet, named "sheet$". With HDR=Yes the
		/// first row names the columns; with HDR=No they are F1, F2, ... and the first row is data.
		/// </summary>
		public override void Open()
		{
			base.Open();
			if(!excel)
				return;
			using(FileStream stream = File.OpenRead(dataSource))
			using(IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
			{
				do
				{
					if(reader.Read())
						LoadSheet(reader);
				} while(reader.NextResult());
			}
		}

		private void LoadSheet(IExcelDataReader reader)
		{
			string[] columns = new string[reader.FieldCount];
			string[] values = new string[reader.FieldCount];
			for(int i = 0; i < columns.Length; i++)
			{
				columns[i] = "[" + (header && reader.GetValue(i) != null ? reader.GetValue(i).ToString() : "F" + (i + 1)) + "]";
				values[i] = "@p" + i;
			}
			using(SqliteCommand objCmd = new SqliteCommand("CREATE TABLE [" + reader.Name + "$] (" + string.Join(", ", columns) + ")", this))
				objCmd.ExecuteNonQuery();

			using(SqliteCommand objCmd = new SqliteCommand("INSERT INTO [" + reader.Name + "$] VALUES (" + string.Join(", ", values) + ")", this))
			{
				bool data = !header;
				do
				{
					if(data)
					{
						objCmd.Parameters.Clear();
						for(int i = 0; i < values.Length; i++)
							objCmd.Parameters.AddWithValue(values[i], reader.GetValue(i) ?? DBNull.Value);
						objCmd.ExecuteNonQuery();
					}
					data = true;
				} while(reader.Read());
			}
		}
	}

	public class OleDbCommand : SqliteCommand
	{
		public OleDbCommand(string commandText) : base(commandText)
		{
		}
	}

	public class OleDbParameter : SqliteParameter
	{
		public OleDbParameter()
		{
		}

		/// <summary>
		/// The type is left to SQLite, which types by value.
		/// </summary>
		public OleDbParameter(string name, OleDbType type)
		{
			ParameterName = name;
		}
	}

	public class OleDbDataAdapter : DbDataAdapter
	{
	}
}
