// Stand-in for System.Data.OracleClient: it is not served for .NET and no Oracle server runs here,
// so these classes hand on to an SQLite database ("Data Source=file.db"). No stored procedures, no
// output parameters, so no ref cursors.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OracleClient
{
	public enum OracleType { VarChar, Char, DateTime, Number, NVarChar, NChar, Cursor }

	public class OracleConnection : SqliteConnection
	{
		public OracleConnection(string connectionString) : base(connectionString)
		{
		}
	}

	public class OracleCommand : SqliteCommand
	{
		public OracleCommand(string commandText) : base(commandText)
		{
		}
	}

	public class OracleParameter : SqliteParameter
	{
		public OracleParameter()
		{
		}

		/// <summary>
		/// The type is left to SQLite, which types by value.
		/// </summary>
		public OracleParameter(string name, OracleType type)
		{
			ParameterName = name;
		}
	}

	public class OracleDataAdapter : DbDataAdapter
	{
	}
}
