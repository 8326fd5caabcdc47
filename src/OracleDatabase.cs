/*
 * Runs SQL against an Oracle database through System.Data.OracleClient behind the ADO.NET
 * interfaces, opening connections from the ConnectionString app setting. The typed GetParameter
 * overloads chain down to the three-argument one, which maps DbType to OracleType through
 * GetDataType. ExecuteDataSet appends an output cursor parameter named cur to stored procedure
 * calls so that their rows can fill a DataSet; the reader and non-query methods add no such
 * parameter. Each Execute method either opens a connection for that call or runs on a connection
 * and transaction the caller supplies.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;

namespace GALRIVAN.Databases
{
	public class OracleDatabase : GALRIVAN.Interface.IDatabase
	{
		
		public IDbConnection GetConnection()
		{
			// The setting is read on every call, and each call opens a new connection that the
			// caller must close.
			IDbConnection objCon = new OracleConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
			objCon.Open();
			return objCon;
		}

		/// <summary>
		/// Object maps to Cursor for ref cursor parameters. Any type without a case, such as Int32
		/// or Boolean, maps to Number.
		/// </summary>
		public OracleType GetDataType(DbType dataType)
		{
			switch(dataType)
			{
				case DbType.AnsiString:
					return OracleType.VarChar;
				case DbType.AnsiStringFixedLength:
					return OracleType.Char;
				case DbType.DateTime:
				case DbType.Date:
					return OracleType.DateTime;
				case DbType.Decimal:
					return OracleType.Number;
				case DbType.String:
					return OracleType.NVarChar;
				case DbType.StringFixedLength:
					return OracleType.NChar;
				case DbType.Object:
					return OracleType.Cursor;
				default:
					return OracleType.Number;
			}
		}

		public IDbDataParameter GetParameter(string name, object value)
		{
			// No type is set here, so the parameter's type comes from the provider's reading of
			// value.
			IDbDataParameter objPara = new OracleParameter();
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

		/// <summary>
		/// Builds through the size overload and then the direction overload; for example ("pName",
		/// DbType.String, 40, ParameterDirection.Input, "x") yields an NVarChar input parameter
		/// with Size 40.
		/// </summary>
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
			IDbDataParameter objPara = new OracleParameter(name, GetDataType(dataType));
			objPara.Direction = direction;
			return objPara;
		}

		/// <summary>
		/// The returned command's connection is already open; only ExecuteDataSet closes it, so any
		/// other caller of GetCommand must close it itself. timeOut is in seconds.
		/// </summary>
		public IDbCommand GetCommand(string sql, CommandType commandType, int timeOut, params IDbDataParameter[] pars)
		{
			IDbConnection objCon = GetConnection();
			IDbCommand objCmd = new OracleCommand(sql);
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
			// A stored procedure gets an output Cursor parameter named cur after the caller's
			// parameters, so the procedure is expected to declare an out ref cursor of that name,
			// and Fill reads that cursor's rows. Text commands get nothing added.
			if(commandType == CommandType.StoredProcedure)
			{
				IDbDataParameter pCur = new OracleParameter("cur", OracleType.Cursor);
				pCur.Direction = ParameterDirection.Output;
				objCmd.Parameters.Add(pCur);
			}
			IDbDataAdapter objAdapter = new OracleDataAdapter();
			objAdapter.SelectCommand = objCmd;
			// With a null or empty tableName no mapping is added, and the first table keeps the
			// adapter's default name, Table.
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();
			// Each result set becomes its own table in the DataSet; the first is named tableName. The
			// connection from GetCommand is closed when this returns.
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
			// The connection GetCommand opened is closed and swapped for the caller's connection and
			// transaction before the cursor parameter is added.
			IDbCommand objCmd = GetCommand(sql, commandType, timeOut, pars);
			objCmd.Connection.Close();
			objCmd.Connection = con;
			objCmd.Transaction = ts;
			if(commandType == CommandType.StoredProcedure)
			{
				IDbDataParameter pCur = new OracleParameter("cur", OracleType.Cursor);
				pCur.Direction = ParameterDirection.Output;
				objCmd.Parameters.Add(pCur);
			}
			IDbDataAdapter objAdapter = new OracleDataAdapter();
			objAdapter.SelectCommand = objCmd;
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();
			// con is left open and ts is left uncommitted; finishing both stays with the caller.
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
			IDbCommand objCmd = new OracleCommand(commandText);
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
			IDbCommand objCmd = new OracleCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			try
			{
				// The affected-row count is discarded; output parameters in pars still receive
				// their values.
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
		/// The returned reader keeps its connection open until the caller closes the reader, which
		/// closes the connection too.
		/// </summary>
		public IDataReader ExecuteReader(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			// No cur parameter is added here, so a procedure that returns a ref cursor needs one
			// from the caller, such as GetParameter("cur", DbType.Object,
			// ParameterDirection.Output), which GetDataType turns into Cursor.
			IDbCommand objCmd = new OracleCommand(commandText);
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
			IDbCommand objCmd = new OracleCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			// Closing this reader leaves con open for further work in ts.
			return objCmd.ExecuteReader();
		}
		#endregion
	}
}
