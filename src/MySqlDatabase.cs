/*
 * Runs SQL against a MySQL server through the ADO.NET interfaces, opening connections from the
 * ConnectionString app setting. The typed GetParameter overloads chain down to the three-argument
 * one, which maps DbType to MySqlDbType through GetDataType. GetCommand hands out a command bound
 * to a freshly opened connection. The Execute methods come in pairs: one runs on a connection
 * opened for that call, and the other runs on a connection and transaction that the caller
 * supplies and keeps owning.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace GALRIVAN.Databases
{
	public class MySqlDatabase : GALRIVAN.Interface.IDatabase
	{
		
		public IDbConnection GetConnection()
		{
			// The setting is read on every call, and each call opens a new connection that the
			// caller must close.
			IDbConnection objCon = new MySqlConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
			objCon.Open();
			return objCon;
		}

		/// <summary>
		/// String types, fixed length or not, and any type without a case, such as Double or Guid,
		/// all become VarChar; Boolean becomes UByte.
		/// </summary>
		public MySqlDbType GetDataType(DbType dataType)
		{
			switch(dataType)
			{
				case DbType.AnsiString:
					return MySqlDbType.VarChar;
				case DbType.AnsiStringFixedLength:
					return MySqlDbType.VarChar;
				case DbType.Boolean:
					return MySqlDbType.UByte;
				case DbType.Date:
					return MySqlDbType.Date;
				case DbType.DateTime:
					return MySqlDbType.DateTime;
				case DbType.Decimal:
					return MySqlDbType.Decimal;
				case DbType.Int32:
					return MySqlDbType.Int32;
				case DbType.String:
					return MySqlDbType.VarChar;
				case DbType.StringFixedLength:
					return MySqlDbType.VarChar;
				default:
					return MySqlDbType.VarChar;
			}
		}

		/// <summary>
		/// No type is set here, so the parameter's type comes from the provider's reading of value.
		/// </summary>
		public IDbDataParameter GetParameter(string name, object value)
		{
			IDbDataParameter objPara = new MySqlParameter();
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
			IDbDataParameter objPara = new MySqlParameter(name, GetDataType(dataType));
			objPara.Direction = direction;
			return objPara;
		}

		/// <summary>
		/// The command's connection is already open and is not closed here; ExecuteDataSet closes
		/// it, and any other caller must do so itself. timeOut is in seconds.
		/// </summary>
		public IDbCommand GetCommand(string sql, CommandType commandType, int timeOut, params IDbDataParameter[] pars)
		{
			IDbConnection objCon = GetConnection();
			IDbCommand objCmd = new MySqlCommand(sql);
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
		/// <summary>
		/// Fill copies each result set into its own table of the DataSet; the first is named
		/// tableName. The connection from GetCommand is closed when this returns.
		/// </summary>
		public DataSet ExecuteDataSet(string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = GetCommand(sql, commandType, timeOut, pars);
			IDbDataAdapter objAdapter = new MySqlDataAdapter();
			objAdapter.SelectCommand = objCmd;
			// With a null or empty tableName no mapping is added, and the first result table keeps
			// the adapter's default name, Table.
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();
			try
			{
				objAdapter.Fill(ds);
			}
			finally
			{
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
			IDbDataAdapter objAdapter = new MySqlDataAdapter();
			objAdapter.SelectCommand = objCmd;
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();
			// There is no finally block here: con and ts stay open, and committing or rolling back
			// is left to the caller.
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
			IDbCommand objCmd = new MySqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			objCmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Uses a connection opened just for this call. The method closes it once the command has
		/// finished or failed.
		/// </summary>
		public void ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new MySqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			try
			{
				// The affected-row count is discarded, so a failure surfaces only as an exception
				// after the finally block has closed the connection.
				objCmd.ExecuteNonQuery();
			}
			finally
			{
				if(objCmd.Connection.State != ConnectionState.Closed) objCmd.Connection.Close();
			}
		}
		#endregion

		#region ExecuteReader
		/// <summary>
		/// The returned reader holds its connection open. The caller owns closing the reader, which
		/// closes the connection too.
		/// </summary>
		public IDataReader ExecuteReader(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new MySqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			// CloseConnection ties the connection's lifetime to the reader, because no other code
			// keeps a reference to the connection that GetConnection opened.
			return objCmd.ExecuteReader(CommandBehavior.CloseConnection);
		}

		public IDataReader ExecuteReader(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new MySqlCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			// Without CloseConnection, closing the reader leaves con open for further work in ts.
			return objCmd.ExecuteReader();
		}
		#endregion
	}
}
