/*
 * Runs SQL against SQL Server through SqlClient behind the ADO.NET interfaces, opening connections
 * from the ConnectionString app setting. The typed GetParameter overloads chain down to the
 * three-argument one, which maps DbType to SqlDbType through GetDataType. GetCommand hands out a
 * command on a freshly opened connection, and ExecuteDataSet fills from that command and then
 * closes its connection. Each Execute method comes in two forms: one runs on a connection opened
 * for that call, and one runs on a connection and transaction that the caller supplies and keeps
 * owning.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace GALRIVAN.Databases
{
	public class SqlServerDatabase : GALRIVAN.Interface.IDatabase
	{
		
		public IDbConnection GetConnection()
		{
			// The setting is read on every call, and each call opens a new connection that the
			// caller must close.
			IDbConnection objCon = new SqlConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
			objCon.Open();
			return objCon;
		}

		/// <summary>
		/// Date maps to DateTime and Double to Float. Types without a case, such as Int64, fall
		/// back to NVarChar.
		/// </summary>
		public SqlDbType GetDataType(DbType dataType)
		{
			switch(dataType)
			{
				// Each listed DbType maps straight across; for example Boolean becomes Bit, Binary
				// becomes VarBinary and Guid becomes UniqueIdentifier.
				case DbType.AnsiString:
					return SqlDbType.VarChar;
				case DbType.AnsiStringFixedLength:
					return SqlDbType.Char;
				case DbType.Binary:
					return SqlDbType.VarBinary;
				case DbType.Boolean:
					return SqlDbType.Bit;
				case DbType.DateTime:
				case DbType.Date:
					return SqlDbType.DateTime;
				case DbType.Decimal:
					return SqlDbType.Decimal;
				case DbType.Double:
					return SqlDbType.Float;
				case DbType.Guid:
					return SqlDbType.UniqueIdentifier;
				case DbType.Int32:
					return SqlDbType.Int;
				case DbType.String:
					return SqlDbType.NVarChar;
				case DbType.StringFixedLength:
					return SqlDbType.NChar;
				default:
					return SqlDbType.NVarChar ;
			}
		}

		/// <summary>
		/// No type is set here, so the parameter's type comes from the provider's reading of value.
		/// </summary>
		public IDbDataParameter GetParameter(string name, object value)
		{
			IDbDataParameter objPara = new SqlParameter();
			objPara.ParameterName = name;
			objPara.Value = value;
			return objPara;
		}

		public IDbDataParameter GetParameter(string name, DbType dataType)
		{
			return GetParameter(name, dataType, ParameterDirection.Input);
		}

		public IDbDataParameter GetParameter(string name, DbType dataType, object value)
		{
			IDbDataParameter objPara = GetParameter(name, dataType, ParameterDirection.Input);
			objPara.Value = value;
			return objPara;
		}

		public IDbDataParameter GetParameter(string name, DbType dataType, int size, ParameterDirection direction, object value)
		{
			IDbDataParameter objPara = GetParameter(name, dataType, size, direction);
			objPara.Value = value;
			return objPara;
		}

		public IDbDataParameter GetParameter(string name, DbType dataType, int size, ParameterDirection direction)
		{
			IDbDataParameter objPara = GetParameter(name, dataType, direction);
			objPara.Size = size;
			return objPara;
		}

		public IDbDataParameter GetParameter(string name, DbType dataType, ParameterDirection direction)
		{
			IDbDataParameter objPara = new SqlParameter(name, GetDataType(dataType));
			objPara.Direction = direction;
			return objPara;
		}

		/// <summary>
		/// The command's connection is already open, and timeOut is in seconds; any caller other
		/// than ExecuteDataSet must close the connection itself.
		/// </summary>
		public IDbCommand GetCommand(string sql, CommandType commandType, int timeOut, params IDbDataParameter[] pars)
		{
			IDbConnection objCon = GetConnection();
			IDbCommand objCmd = new SqlCommand(sql);
			objCmd.Connection = objCon;
			objCmd.CommandType = commandType;
			objCmd.CommandTimeout = timeOut;
			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);
			return objCmd;
		}

		public System.Guid GetGUID()
		{
			return System.Guid.NewGuid();
		}

		#region ExecuteDataSet
		public DataSet ExecuteDataSet(string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = GetCommand(sql, commandType, timeOut, pars);
			IDbDataAdapter objAdapter = new SqlDataAdapter();
			objAdapter.SelectCommand = objCmd;
			// With a null or empty tableName no mapping is added, and the first result table keeps
			// the adapter's default name, Table.
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();

			// Fill copies each result set into its own table of the DataSet; the first is named
			// tableName.
			try
			{
				objAdapter.Fill(ds);
			}
			finally
			{
				// Closes the connection GetCommand opened, once the rows are in memory or Fill failed.
				if(objCmd.Connection.State != ConnectionState.Closed) objCmd.Connection.Close();
			}

			return ds;
		}
		
		public DataSet ExecuteDataSet(IDbConnection con, IDbTransaction ts, string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars)
		{
			// The connection GetCommand opened is closed and replaced by the caller's connection, so
			// the query runs inside the caller's transaction.
			IDbCommand objCmd = GetCommand(sql, commandType, timeOut, pars);
			objCmd.Connection.Close();
			objCmd.Connection = con;
			objCmd.Transaction = ts;
			IDbDataAdapter objAdapter = new SqlDataAdapter();
			objAdapter.SelectCommand = objCmd;
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();
			// con is left open and ts is left uncommitted, so later commands can share the
			// transaction before the caller finishes it.
			objAdapter.Fill(ds);
			
			
			return ds;
		}
		#endregion

		#region ExecuteNonQuery
		/// <summary>
		/// Opens, closes and commits nothing; con must already be open, and ts, when not null, must
		/// have been started on con.
		/// </summary>
		public void ExecuteNonQuery(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new SqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			objCmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Output parameters in pars receive their values, but the affected-row count is discarded,
		/// so a failure shows up only as an exception.
		/// </summary>
		public void ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new SqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			try
			{
				objCmd.ExecuteNonQuery();
			}
			finally
			{
				// Closes the connection opened for this call once the command has finished or failed.
				if(objCmd.Connection.State != ConnectionState.Closed) objCmd.Connection.Close();
			}
		}
		#endregion

		#region ExecuteReader
		/// <summary>
		/// The returned reader keeps its connection open until the caller closes the reader, which
		/// closes the connection too.
		/// </summary>
		public IDataReader ExecuteReader(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new SqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			// CloseConnection is what releases the connection GetConnection opened, because
			// nothing else keeps a reference to it.
			return objCmd.ExecuteReader(CommandBehavior.CloseConnection);
		}

		public IDataReader ExecuteReader(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new SqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			// Closing this reader leaves con open. By default SqlClient allows only one open
			// reader per connection, so close this reader before running the next command on con.
			return objCmd.ExecuteReader();
		}
		#endregion
	}
}
