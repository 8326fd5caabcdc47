// Stand-in for System.Data.OleDb: OLE DB is Windows only, so these classes hand on to the SQLite
// file that an OLE DB connection string's "Data Source" names; "Provider" is ignored. No stored
// procedures, no output parameters.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType { VarChar, Char, Date, Decimal, Double, Guid, VarWChar, WChar }

	public class OleDbConnection : SqliteConnection
	{
		public OleDbConnection(string connectionString) : base(SqliteConnectionString(connectionString))
		{
		}

		private static string SqliteConnectionString(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			return "Data Source=" + builder["Data Source"];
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
