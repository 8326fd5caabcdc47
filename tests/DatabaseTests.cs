/*
 * Runs the same xUnit facts against each IDatabase class through a shared abstract base. Each
 * subclass supplies the database, its connection string and its parameter mark. xUnit creates a
 * fresh instance for every fact, so the constructor rewrites the "ConnectionString" app setting
 * and rebuilds an empty people table before each test. SQL text is written with "@" and converted
 * by Sql. Subclasses add checks for one provider: GetDataType mappings, connection-pool release,
 * typed parameters and stored-procedure output.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using GALRIVAN.Interface;
using MySql.Data.MySqlClient;
using Xunit;

// One "ConnectionString" app setting serves the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALRIVAN.Databases.Tests
{
	/// <summary>
	/// The jobs that every IDatabase class shares, run through the class as a caller uses it. A
	/// subclass names the class, its connection string and the mark its SQL binds parameters with.
	/// </summary>
	public abstract class DatabaseTests
	{
		protected readonly IDatabase db;
		/// <summary>
		/// This mark replaces every "@" in SQL that goes through Sql. Oracle uses ":".
		/// </summary>
		private readonly string mark;

		protected DatabaseTests(IDatabase db, string connectionString, string mark)
		{
			// The setting is written before the first call through db, so the table work below
			// reaches this subclass's database.
			SetConnectionString(connectionString);
			this.db = db;
			this.mark = mark;
			db.ExecuteNonQuery(CommandType.Text, "DROP TABLE IF EXISTS people");
			db.ExecuteNonQuery(CommandType.Text, "CREATE TABLE people (id INT, name VARCHAR(20))");
		}

		/// <summary>
		/// Sets the app setting the way a caller's config file does, through the test host's own.
		/// </summary>
		protected static void SetConnectionString(string value)
		{
			Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			// Remove comes first because Add on a key already present joins the new value to the
			// old one with a comma instead of replacing it.
			config.AppSettings.Settings.Remove("ConnectionString");
			config.AppSettings.Settings.Add("ConnectionString", value);
			config.Save();
			// This drops the cached section so the next read of the app settings sees the value
			// just saved.
			ConfigurationManager.RefreshSection("appSettings");
		}

		private string Sql(string sql)
		{
			// Every "@" is replaced, so "WHERE id = @id" with ":" becomes "WHERE id = :id".
			// Parameter names are passed to GetParameter without any mark.
			return sql.Replace("@", mark);
		}

		[Fact]
		public void InsertsThenSelectsAndReadsWithParameters()
		{
			db.ExecuteNonQuery(CommandType.Text, Sql("INSERT INTO people VALUES (@id, @name)"), db.GetParameter("id", 1), db.GetParameter("name", DbType.String, "Ann"));
			db.ExecuteNonQuery(CommandType.Text, Sql("INSERT INTO people VALUES (@id, @name)"), db.GetParameter("id", 2), db.GetParameter("name", DbType.String, "Bob"));

			// This SQL has no parameters, so it is not passed through Sql.
			DataTable table = db.ExecuteDataSet("SELECT id, name FROM people ORDER BY id", CommandType.Text, 30, "people").Tables["people"];
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("Ann", table.Rows[0]["name"]);
			Assert.Equal("Bob", table.Rows[1]["name"]);

			using(IDataReader reader = db.ExecuteReader(CommandType.Text, Sql("SELECT name FROM people WHERE id = @id"), db.GetParameter("id", 2)))
			{
				Assert.True(reader.Read());
				Assert.Equal("Bob", reader.GetString(0));
				// Only id 2 matches, so a second Read finds nothing.
				Assert.False(reader.Read());
			}
		}

		[Fact]
		public void WorksInsideTheCallersTransaction()
		{
			using(IDbConnection con = db.GetConnection())
			{
				IDbTransaction ts = con.BeginTransaction();
				db.ExecuteNonQuery(con, ts, CommandType.Text, Sql("INSERT INTO people VALUES (@id, 'Ann')"), db.GetParameter("id", 1));
				// The uncommitted row is already visible to calls that share con and ts.
				Assert.Single(db.ExecuteDataSet(con, ts, "SELECT * FROM people", CommandType.Text, 30, "people").Tables["people"].Rows);
				using(IDataReader reader = db.ExecuteReader(con, ts, CommandType.Text, "SELECT * FROM people"))
					Assert.True(reader.Read());
				ts.Commit();

				// A second transaction on the same connection is rolled back, so Bob is never
				// kept.
				ts = con.BeginTransaction();
				db.ExecuteNonQuery(con, ts, CommandType.Text, "INSERT INTO people VALUES (2, 'Bob')");
				ts.Rollback();
			}
			// This runs after the using block with no connection argument. It sees only Ann: one
			// row committed, one rolled back.
			Assert.Single(db.ExecuteDataSet("SELECT * FROM people", CommandType.Text, 30, "people").Tables[0].Rows);
		}

		[Fact]
		public void GetCommandRunsWithTheCallersTimeout()
		{
			IDbCommand objCmd = db.GetCommand("SELECT * FROM people", CommandType.Text, 7);
			// The command comes with its connection, which the test closes itself.
			objCmd.Connection.Close();
			Assert.Equal(7, objCmd.CommandTimeout);
		}
	}

	public class MySqlDatabaseTests : DatabaseTests
	{
		private const string ConnectionString = "Server=localhost;Database=galrivan;User ID=galrivan;Password=galrivan";

		public MySqlDatabaseTests() : base(new MySqlDatabase(), ConnectionString, "@")
		{
		}

		/// <summary>
		/// With two connections in the pool and one held here, a call that leaves its own
		/// connection open makes the next call time out waiting for one.
		/// </summary>
		[Fact]
		public void CallsReleaseTheConnectionsTheyOpen()
		{
			// The pool has 2 connections with a 2-second wait. con takes one, so a call that keeps
			// its connection fills the pool and the next call fails.
			SetConnectionString(ConnectionString + ";Max Pool Size=2;Connection Timeout=2");
			using(IDbConnection con = db.GetConnection())
			{
				IDbTransaction ts = con.BeginTransaction();
				// Two passes are needed: a connection leaked in the first pass only shows up when
				// the second pass asks the pool for one.
				for(int i = 0; i < 2; i++)
				{
					db.ExecuteNonQuery(CommandType.Text, "INSERT INTO people VALUES (1, 'Ann')");
					db.ExecuteDataSet("SELECT * FROM people", CommandType.Text, 30, "people");
					// This call uses the held con, so it takes nothing from the pool.
					db.ExecuteDataSet(con, ts, "SELECT * FROM people", CommandType.Text, 30, "people");
					db.ExecuteReader(CommandType.Text, "SELECT * FROM people").Close();
				}
				// The rollback discards the row inserted through con's transaction.
				ts.Rollback();
			}
		}

		[Fact]
		public void TypedParametersKeepTheirTypes()
		{
			DateTime born = new DateTime(1990, 5, 17, 8, 30, 0);
			db.ExecuteNonQuery(CommandType.Text, "ALTER TABLE people ADD born DATETIME, ADD active BOOL");
			// Each parameter names its DbType, so the value is sent with that type rather than
			// left to the value.
			db.ExecuteNonQuery(CommandType.Text, "INSERT INTO people VALUES (@id, 'Ann', @born, @active)", db.GetParameter("id", DbType.Int32, 1), db.GetParameter("born", DbType.DateTime, born), db.GetParameter("active", DbType.Boolean, true));

			DataRow row = db.ExecuteDataSet("SELECT born, active FROM people", CommandType.Text, 30, "people").Tables["people"].Rows[0];
			// The time has whole seconds, so the DATETIME column returns the exact value.
			Assert.Equal(born, row["born"]);
			Assert.Equal(true, row["active"]);
		}

		[Fact]
		public void GetDataTypeMapsStringsToVarChar()
		{
			MySqlDatabase mySql = new MySqlDatabase();
			// A fixed-length string still maps to VarChar.
			Assert.Equal(MySqlDbType.VarChar, mySql.GetDataType(DbType.StringFixedLength));
			Assert.Equal(MySqlDbType.Date, mySql.GetDataType(DbType.Date));
			Assert.Equal(MySqlDbType.Decimal, mySql.GetDataType(DbType.Decimal));
			Assert.Equal(MySqlDbType.Int32, mySql.GetDataType(DbType.Int32));
		}

		[Fact]
		public void StoredProcedureReturnsOutputParameter()
		{
			db.ExecuteNonQuery(CommandType.Text, "INSERT INTO people VALUES (1, 'Ann'), (2, 'Bob')");
			db.ExecuteNonQuery(CommandType.Text, "DROP PROCEDURE IF EXISTS count_people");
			// The procedure writes the row count into its OUT argument. Two rows were inserted, so
			// it writes 2.
			db.ExecuteNonQuery(CommandType.Text, "CREATE PROCEDURE count_people(OUT total DECIMAL) SELECT COUNT(*) INTO total FROM people");

			IDbDataParameter total = db.GetParameter("total", DbType.Decimal, ParameterDirection.Output);
			db.ExecuteNonQuery(CommandType.StoredProcedure, "count_people", total);
			// A DECIMAL output comes back as a decimal, so 2m is compared, not 2.
			Assert.Equal(2m, total.Value);
		}
	}

	public class SqlServerDatabaseTests : DatabaseTests
	{
		public SqlServerDatabaseTests() : base(new SqlServerDatabase(), "Data Source=sqlserver.db", "@")
		{
		}

		[Fact]
		public void GetDataTypeMapsToSqlDbType()
		{
			SqlServerDatabase sqlServer = new SqlServerDatabase();
			// Date maps to DateTime here, the same as DateTime does.
			Assert.Equal(SqlDbType.DateTime, sqlServer.GetDataType(DbType.Date));
			Assert.Equal(SqlDbType.Float, sqlServer.GetDataType(DbType.Double));
			Assert.Equal(SqlDbType.UniqueIdentifier, sqlServer.GetDataType(DbType.Guid));
			Assert.Equal(SqlDbType.Int, sqlServer.GetDataType(DbType.Int32));
			Assert.Equal(SqlDbType.Bit, sqlServer.GetDataType(DbType.Boolean));
			Assert.Equal(SqlDbType.DateTime, sqlServer.GetDataType(DbType.DateTime));
		}

		[Fact]
		public void GetGUIDGivesANewGuid()
		{
			Assert.NotEqual(Guid.Empty, db.GetGUID());
		}
	}

	public class OracleDatabaseTests : DatabaseTests
	{
		public OracleDatabaseTests() : base(new OracleDatabase(), "Data Source=oracle.db", ":")
		{
		}

		[Fact]
		public void GetDataTypeMapsToOracleType()
		{
			OracleDatabase oracle = new OracleDatabase();
			Assert.Equal(OracleType.Number, oracle.GetDataType(DbType.Decimal));
			// Object maps to Cursor.
			Assert.Equal(OracleType.Cursor, oracle.GetDataType(DbType.Object));
			Assert.Equal(OracleType.NChar, oracle.GetDataType(DbType.StringFixedLength));
			Assert.Equal(OracleType.Number, oracle.GetDataType(DbType.Int32));
			Assert.Equal(OracleType.DateTime, oracle.GetDataType(DbType.DateTime));
		}
	}

	public class OleDbDatabaseTests : DatabaseTests
	{
		public OleDbDatabaseTests() : base(new OleDbDatabase(), "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=oledb.db", "@")
		{
		}

		[Fact]
		public void GetDataTypeMapsToOleDbType()
		{
			OleDbDatabase oleDb = new OleDbDatabase();
			Assert.Equal(OleDbType.Date, oleDb.GetDataType(DbType.Date));
			Assert.Equal(OleDbType.Double, oleDb.GetDataType(DbType.Double));
			// A fixed-length string maps to WChar.
			Assert.Equal(OleDbType.WChar, oleDb.GetDataType(DbType.StringFixedLength));
			Assert.Equal(OleDbType.Boolean, oleDb.GetDataType(DbType.Boolean));
			Assert.Equal(OleDbType.Integer, oleDb.GetDataType(DbType.Int32));
		}
	}
}
