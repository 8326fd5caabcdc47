/*
 * Creates a people table through IDatabase, inserts two rows inside one transaction that the
 * caller owns, and reads them back twice: once as a whole DataSet and once through a reader
 * filtered by a parameter. Every call goes through the interface, so only the constructed class
 * ties the example to SQL Server.
 */
using System;
using System.Data;
using GALRIVAN.Databases;
using GALRIVAN.Interface;

namespace GALRIVAN.Example
{
	/// <summary>
	/// A caller's use of the library through IDatabase. App.config's "ConnectionString" app setting
	/// says where SqlServerDatabase connects.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			IDatabase db = new SqlServerDatabase();
			// Dropping the table first lets the example be run again and still start from an empty
			// table.
			db.ExecuteNonQuery(CommandType.Text, "DROP TABLE IF EXISTS people");
			db.ExecuteNonQuery(CommandType.Text, "CREATE TABLE people (id INT, name NVARCHAR(20))");

			// Both rows are inserted in one transaction.
			using(IDbConnection objCon = db.GetConnection())
			{
				// BeginTransaction is called straight on the connection that GetConnection
				// returned, with no Open call here.
				IDbTransaction ts = objCon.BeginTransaction();
				// This overload takes objCon and ts, so the insert joins the transaction. The @id
				// parameter leaves its type unstated, while @name names DbType.String.
				db.ExecuteNonQuery(objCon, ts, CommandType.Text, "INSERT INTO people VALUES (@id, @name)", db.GetParameter("@id", 1), db.GetParameter("@name", DbType.String, "Ann"));
				db.ExecuteNonQuery(objCon, ts, CommandType.Text, "INSERT INTO people VALUES (@id, @name)", db.GetParameter("@id", 2), db.GetParameter("@name", DbType.String, "Bob"));
				// Commit runs before the using block disposes the connection, so both rows are
				// kept together.
				ts.Commit();
			}

			// The 30 is the command timeout in seconds, and "people" names the DataTable in the
			// result.
			DataSet ds = db.ExecuteDataSet("SELECT id, name FROM people ORDER BY id", CommandType.Text, 30, "people");
			foreach(DataRow row in ds.Tables[0].Rows)
				Console.WriteLine(row["id"] + " " + row["name"]);

			// The using block disposes the reader. The filter on id 2 matches only Bob.
			using(IDataReader reader = db.ExecuteReader(CommandType.Text, "SELECT id, name FROM people WHERE id = @id", db.GetParameter("@id", 2)))
			{
				while(reader.Read())
					Console.WriteLine("id 2: " + reader["name"]);
			}
		}
	}
}
