// Stand-in for System.Data.SqlClient: a SQL Server can't run on these machines, so these classes
// hand on to an SQLite database ("Data Source=file.db"). No stored procedures, no output parameters.
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
	public class SqlConnection : SqliteConnection
	{
		public SqlConnection(string connectionString) : base(connectionString)
		{
		}
	}

	public class SqlCommand : SqliteCommand
	{
		public SqlCommand(string commandText) : base(commandText)
		{
		}
	}

	public class SqlParameter : SqliteParameter
	{
		public SqlParameter()
		{
		}

		/// <summary>
		/// The type is left to SQLite, which types by value.
		/// </summary>
		public SqlParameter(string name, SqlDbType type)
		{
			ParameterName = name;
		}
	}

	public class SqlDataAdapter : DbDataAdapter
	{
	}
}
