using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace GALRIVAN.Databases
{
	/// <summary>
	/// Each call to GetConnection or GetCommand opens its own connection from the
	/// "ConnectionString" app setting. The overloads that take a connection and transaction run on
	/// the caller's objects instead.
	/// </summary>
	public class OleDbDatabase : GALRIVAN.Interface.IDatabase
	{
		/// <summary>
		/// Virtual so that a subclass can supply its own connection string. ExcelDatabase does
		/// this. The connection comes back already open.
		/// </summary>
		public virtual IDbConnection GetConnection()
		{
			IDbConnection objCon = new OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
			objCon.Open();
			return objCon;
		}

		/// <summary>
		/// Maps a provider-neutral DbType to an OleDbType. Any type without a case, such as Int64,
		/// becomes VarWChar.
		/// </summary>
		public OleDbType GetDataType(DbType dataType)
		{
			switch(dataType)
			{
				case DbType.AnsiString:
					return OleDbType.VarChar;
				case DbType.AnsiStringFixedLength:
					return OleDbType.Char;
				case DbType.Boolean:
					return OleDbType.Boolean;
				case DbType.DateTime:
				case DbType.Date:
					return OleDbType.Date;
				case DbType.Decimal:
					return OleDbType.Decimal;
				case DbType.Double:
					return OleDbType.Double;
				case DbType.Guid:
					return OleDbType.Guid;
				case DbType.Int32:
					return OleDbType.Integer;
				case DbType.String:
					return OleDbType.VarWChar;
				case DbType.StringFixedLength:
					return OleDbType.WChar;
				default:
					return OleDbType.VarWChar ;
			}
		}

		public IDbDataParameter GetParameter(string name, object value)
		{
			IDbDataParameter objPara = new OleDbParameter();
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
			// The direction-taking overload is the one the other typed overloads go through, so
			// the type mapping is applied in one place.
			IDbDataParameter objPara = new OleDbParameter(name, GetDataType(dataType));
			objPara.Direction = direction;
			return objPara;
		}

		/// <summary>
		/// The command gets a newly opened connection, which is owned by whoever runs the command.
		/// Parameters are added in array order. An empty array adds none.
		/// </summary>
		public IDbCommand GetCommand(string sql, CommandType commandType, int timeOut, params IDbDataParameter[] pars)
		{
			IDbConnection objCon = GetConnection();
			IDbCommand objCmd = new OleDbCommand(sql);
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

		public DataSet ExecuteDataSet(string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = GetCommand(sql, commandType, timeOut, pars);
			IDbDataAdapter objAdapter = new OleDbDataAdapter();
			objAdapter.SelectCommand = objCmd;
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();

			// Fill puts each result set into the DataSet as its own table; the first is named
			// tableName.
			try
			{
				objAdapter.Fill(ds);
			}
			finally
			{
				// Closes the connection GetCommand opened for this call, once the data has been copied
				// into the DataSet or Fill has failed.
				if(objCmd.Connection.State != ConnectionState.Closed) objCmd.Connection.Close();
			}

			return ds;
		}

		public DataSet ExecuteDataSet(IDbConnection con, IDbTransaction ts, string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars)
		{
			// GetCommand opens a connection here too. The next lines close it and replace it with the
			// caller's connection so the command can join the caller's transaction.
			IDbCommand objCmd = GetCommand(sql, commandType, timeOut, pars);
			objCmd.Connection.Close();
			objCmd.Connection = con;
			objCmd.Transaction = ts;
			IDbDataAdapter objAdapter = new OleDbDataAdapter();
			objAdapter.SelectCommand = objCmd;
			if(!string.IsNullOrEmpty(tableName)) objAdapter.TableMappings.Add("Table", tableName);
			DataSet ds = new DataSet();
			objAdapter.Fill(ds);


			return ds;
		}

		/// <summary>
		/// Runs on the caller's connection and transaction. The caller keeps ownership of both and
		/// must keep the connection open.
		/// </summary>
		public void ExecuteNonQuery(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new OleDbCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			objCmd.ExecuteNonQuery();
		}

		public void ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new OleDbCommand(commandText);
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

		/// <summary>
		/// The reader keeps its connection open while rows are read. Closing the reader, which the
		/// caller owns, closes the connection too.
		/// </summary>
		public IDataReader ExecuteReader(CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new OleDbCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = GetConnection();

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			return objCmd.ExecuteReader(CommandBehavior.CloseConnection);
		}

		public IDataReader ExecuteReader(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars)
		{
			IDbCommand objCmd = new OleDbCommand(commandText);
			objCmd.CommandType = commandType;
			objCmd.Connection = con;
			objCmd.Transaction = ts;

			foreach(IDbDataParameter p in pars)
				objCmd.Parameters.Add(p);

			return objCmd.ExecuteReader();
		}
	}
}
