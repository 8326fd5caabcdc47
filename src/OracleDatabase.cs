using System;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;

namespace GALRIVAN.Databases
{
	/// <summary>
	/// Same contract as the other IDatabase classes, built on System.Data.OracleClient. Stored
	/// procedures that return rows go through a ref cursor.
	/// </summary>
	public class OracleDatabase : GALRIVAN.Interface.IDatabase
	{
		
		/// <summary>
		/// Opens a new connection from the "ConnectionString" app setting on every call.
		/// </summary>
		public IDbConnection GetConnection()
		{
			IDbConnection objCon = new OracleConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
			objCon.Open();
			return objCon;
		}

		/// <summary>
		/// Object maps to Cursor for ref cursor parameters. Any type without a case, such as Int32,
		/// maps to Cursor as well.
		/// </summary>
		public OracleType GetDataType(DbType dataType)
		{
			switch(dataType)
			{
				case DbType.AnsiString:
					return OracleType.VarChar;
				case DbType.AnsiStringFixedLength:
					return OracleType.Char;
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
					return OracleType.Cursor;
			}
		}

		public IDbDataParameter GetParameter(string name, object value)
		{
			IDbDataParameter objPara = new OracleParameter();
			objPara.ParameterName = name;
			objPara.Value = value;
			return objPara;
		}

		public IDbDataParameter GetParameter(string name, DbType dataType)
		{
			IDbDataParameter objPara = GetParameter(name, dataType, ParameterDirection.Input);
			return objPara;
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

		/// <summary>
		/// The other typed overloads all go through this one for type mapping and direction.
		/// </summary>
		public IDbDataParameter GetParameter(string name, DbType dataType, ParameterDirection direction)
		{
			IDbDataParameter objPara = new OracleParameter(name, GetDataType(dataType));
			objPara.Direction = direction;
			return objPara;
		}

		/// <summary>
		/// The command carries a connection opened just for it. Parameters keep the order of the
		/// array.
		/// </summary>
		public IDbCommand GetCommand(string sql, CommandType commandType, int timeOut, params IDbDataParameter[] pars)
		{
			IDbConnection objCon = GetConnection();
			IDbCommand objCmd = new OracleCommand(sql);
			objCmd.Connection = objCon;
			objCmd.CommandType = commandType;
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
			// For a stored procedure, an output cursor parameter named "cur" is added after the
			// caller's parameters. The procedure must declare an OUT ref cursor with that name, so
			// that Fill can read rows through it. Plain SQL text needs no cursor.
			if(commandType == CommandType.StoredProcedure)
			{
				IDbDataParameter pCur = new OracleParameter("cur", OracleType.Cursor);
				pCur.Direction = ParameterDirection.Output;
				objCmd.Parameters.Add(pCur);
			}
			IDbDataAdapter objAdapter = new OracleDataAdapter();
			objAdapter.SelectCommand = objCmd;
			DataSet ds = new DataSet();
			// Each result set becomes its own table in the DataSet. The connection from GetCommand
			// stays open when this returns.
			objAdapter.Fill(ds);
			return ds;
		}
		
		public DataSet ExecuteDataSet(IDbConnection con, IDbTransaction ts, string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars)
		{
			// The connection GetCommand opened is swapped for the caller's connection and
			// transaction before the cursor parameter is added.
			IDbCommand objCmd = GetCommand(sql, commandType, timeOut, pars);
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
			DataSet ds = new DataSet();
			objAdapter.Fill(ds);
			
			
			return ds;
		}
		#endregion

		#region ExecuteNonQuery
		/// <summary>
		/// Runs on the caller's connection and transaction, which must already be open and started.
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
		/// Uses a connection opened just for this call. The method does not close it.
		/// </summary>
		public void ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new OracleCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			objCmd.ExecuteNonQuery();
		}
		#endregion

		#region ExecuteReader
		/// <summary>
		/// The returned reader keeps its connection open. The caller owns closing it.
		/// </summary>
		public IDataReader ExecuteReader(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new OracleCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			return objCmd.ExecuteReader();
		}

		/// <summary>
		/// The reader uses the caller's connection and transaction. The connection stays busy until
		/// the reader is closed.
		/// </summary>
		public IDataReader ExecuteReader(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new OracleCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			return objCmd.ExecuteReader();
		}
		#endregion
	}
}
