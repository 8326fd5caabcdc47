/*
 * Declares the calls that tests and callers make against any database. Most operations come in
 * pairs: one form with no connection argument, and one that runs on the caller's IDbConnection
 * inside the caller's IDbTransaction.
 */
using System.Data;

namespace GALRIVAN.Interface
{
	/// <summary>
	/// The contract that every database class offers: typed parameters, commands, DataSets,
	/// non-queries and readers, with or without the caller's connection and transaction.
	/// </summary>
	public interface IDatabase
	{
		/// <summary>
		/// The caller owns the returned connection. The example and the tests dispose it in a using
		/// block.
		/// </summary>
		IDbConnection GetConnection();
		/// <summary>
		/// No DbType is given here, so the parameter's type is not set by the caller.
		/// </summary>
		IDbDataParameter GetParameter(string name, object value);
		IDbDataParameter GetParameter(string name, DbType dataType);
		IDbDataParameter GetParameter(string name, DbType dataType, object value);
		/// <summary>
		/// Size and direction let a parameter carry a value back.
		/// </summary>
		IDbDataParameter GetParameter(string name, DbType dataType, int size, ParameterDirection direction, object value);
		IDbDataParameter GetParameter(string name, DbType dataType, int size, ParameterDirection direction);
		/// <summary>
		/// After a stored-procedure call, an Output parameter made here holds the result in Value.
		/// The MySQL test reads 2m from it.
		/// </summary>
		IDbDataParameter GetParameter(string name, DbType dataType, ParameterDirection direction);
		/// <summary>
		/// The returned command already has a Connection, and its CommandTimeout equals timeOut.
		/// The caller must close that connection.
		/// </summary>
		IDbCommand GetCommand(string sql, CommandType commandType, int timeOut, params IDbDataParameter[] pars);
		System.Guid GetGUID();
		/// <summary>
		/// tableName becomes the name of the DataTable, so callers can index Tables by it.
		/// </summary>
		DataSet ExecuteDataSet(string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars);
		DataSet ExecuteDataSet(IDbConnection con, IDbTransaction ts, string sql, CommandType commandType, int timeOut, string tableName, params IDbDataParameter[] pars);
		void ExecuteNonQuery(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars);
		void ExecuteNonQuery(CommandType commandType, string commandText, params IDbDataParameter[] pars);
		/// <summary>
		/// The caller must close or dispose the reader. The pool test relies on Close to give the
		/// connection back.
		/// </summary>
		IDataReader ExecuteReader(CommandType commandType, string commandText, params IDbDataParameter[] pars);
		IDataReader ExecuteReader(IDbConnection con, IDbTransaction ts, CommandType commandType, string commandText, params IDbDataParameter[] pars);
	}
}
