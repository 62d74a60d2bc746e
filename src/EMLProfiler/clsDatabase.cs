/*
 * Runs SQL against a MySQL database through MySqlConnector. Each call opens its own connection and
 * closes it on return. Init only checks whether the connection string passed to it can open; it
 * does not use the constructor's string. It logs the exception and returns false rather than
 * throwing. GetDatatable and ExecuteNonQuery use the stored string and let exceptions propagate.
 * Both build their command in CreateCommand, which binds values by position.
 */
using System;
using System.Data;
using DigitalData.Modules.Logging;
using MySqlConnector;

namespace DigitalData.EMLProfiler
{
	// The profiles' database. Values are bound to @p0, @p1, ...
	public class clsDatabase
	{
		private readonly Logger _logger;

		private readonly string _connectionString;

		public clsDatabase(LogConfig logConfig, string connectionString)
		{
			_logger = logConfig.GetLogger();
			_connectionString = connectionString;
		}

		public bool Init(string connectionString)
		{
			try
			{
				using (MySqlConnection connection = new MySqlConnection(connectionString))
				{
					connection.Open();
				}
				return true;
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
		}

		public DataTable GetDatatable(string sql, params object[] values)
		{
			DataTable table = new DataTable();
			using (MySqlConnection connection = new MySqlConnection(_connectionString))
			{
				// The adapter opens and closes the still-closed connection itself, so no explicit
				// Open is needed here.
				new MySqlDataAdapter(CreateCommand(connection, sql, values)).Fill(table);
			}
			return table;
		}

		public void ExecuteNonQuery(string sql, params object[] values)
		{
			using (MySqlConnection connection = new MySqlConnection(_connectionString))
			{
				connection.Open();
				CreateCommand(connection, sql, values).ExecuteNonQuery();
			}
		}

		private static MySqlCommand CreateCommand(MySqlConnection connection, string sql, object[] values)
		{
			MySqlCommand command = new MySqlCommand(sql, connection);
			for (int i = 0; i < values.Length; i++)
			{
				// Names follow argument order: values (5, "x") bind as @p0 = 5 and @p1 = "x".
				command.Parameters.AddWithValue("@p" + i, values[i]);
			}
			return command;
		}
	}
}
