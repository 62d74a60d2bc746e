/*
 * Archives one MimeMessage in three steps. It writes the message as a .eml file with a new GUID
 * name under emlPath. It then inserts a row into a Firebird table and adds a history row to MySQL
 * through clsDatabase. It returns true only when all three steps succeed. Any exception is logged
 * and yields false, which the inbox walker takes as "keep this mail". A failure after the write
 * leaves the file on disk.
 */
using System;
using System.IO;
using DigitalData.Modules.Logging;
using FirebirdSql.Data.FirebirdClient;
using MimeKit;

namespace DigitalData.EMLProfiler
{
	public class clsWorkEmail
	{
		private readonly Logger _logger;

		private readonly clsDatabase _database;

		private readonly string _fbConnectionString;

		public clsWorkEmail(LogConfig logConfig, string connectionString, string fbDatasource, string fbDatabase, string fbUser, string fbPassword)
		{
			_logger = logConfig.GetLogger();
			_database = new clsDatabase(logConfig, connectionString);
			_fbConnectionString = "DataSource=" + fbDatasource + ";Database=" + fbDatabase + ";User=" + fbUser + ";Password=" + fbPassword + ";Charset=UTF8";
		}

		public bool Work_Email(MimeMessage message, int profileId, string emlPath)
		{
			try
			{
				// CreateDirectory also returns a folder that already exists, so the path need not
				// exist beforehand. The fresh GUID per call keeps mails with the same Message-ID
				// from overwriting each other.
				string emlFile = Path.Combine(Directory.CreateDirectory(emlPath).FullName, Guid.NewGuid() + ".eml");
				message.WriteTo(emlFile);
				using (FbConnection connection = new FbConnection(_fbConnectionString))
				{
					connection.Open();
					FbCommand command = new FbCommand("INSERT INTO EDMI_EMAILS (MESSAGE_ID, SUBJECT, SENDER, EML_FILE) VALUES (@MESSAGE_ID, @SUBJECT, @SENDER, @EML_FILE)", connection);
					command.Parameters.AddWithValue("@MESSAGE_ID", message.MessageId);
					command.Parameters.AddWithValue("@SUBJECT", message.Subject);
					command.Parameters.AddWithValue("@SENDER", message.From.ToString());
					command.Parameters.AddWithValue("@EML_FILE", emlFile);
					command.ExecuteNonQuery();
				}
				_database.ExecuteNonQuery("INSERT INTO EMLP_HISTORY (PROFILE_ID, MESSAGE_ID, EML_FILE, ADDED_WHEN) VALUES (@p0, @p1, @p2, @p3)", profileId, message.MessageId, emlFile, DateTime.Now);
				_logger.Debug("Saved " + emlFile);
				return true;
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
		}
	}
}
