/*
 * Makes one pass over the mail profiles stored in MySQL. For each selected row, it opens that
 * profile's mailbox through clsEmail and archives each message through clsWorkEmail, tagged with
 * the row's GUID. Profiles are worked one after another in GUID order. A profile that fails is
 * logged as a warning and does not stop the rest.
 */
using System;
using System.Data;
using DigitalData.Modules.Logging;

namespace DigitalData.EMLProfiler
{
	// Works the active profiles (profileId's alone, unless it is 0) into emlPath, else their EML_PATH.
	public class clsWorker
	{
		private readonly Logger _logger;

		private readonly clsDatabase _database;

		private readonly clsEmail _email;

		private readonly clsWorkEmail _workEmail;

		private readonly int _profileId;

		private readonly string _emlPath;

		public clsWorker(LogConfig logConfig, string connectionString, int profileId, string fbDatasource, string fbDatabase, string fbUser, string fbPassword, string emlPath)
		{
			_logger = logConfig.GetLogger();
			_database = new clsDatabase(logConfig, connectionString);
			_email = new clsEmail(logConfig);
			_workEmail = new clsWorkEmail(logConfig, connectionString, fbDatasource, fbDatabase, fbUser, fbPassword);
			_profileId = profileId;
			_emlPath = emlPath;
		}

		// With debug set, the worked mails stay on the server.
		public void Start_WorkingProfiles(bool debug)
		{
			// @p0 is bound once but used twice. With _profileId 0 the first test holds, so every
			// active profile is picked. With 7, only GUID 7 is picked, and only if it is active.
			foreach (DataRow row in _database.GetDatatable("SELECT * FROM EMLP_PROFILES WHERE ACTIVE = 1 AND (@p0 = 0 OR GUID = @p0) ORDER BY GUID", _profileId).Rows)
			{
				int guid = Convert.ToInt32(row["GUID"]);
				string emlPath = string.IsNullOrEmpty(_emlPath) ? row["EML_PATH"].ToString() : _emlPath;
				if (!_email.Work_Inbox(row["EMAIL_SERVER"].ToString(), Convert.ToInt32(row["EMAIL_PORT"]), row["EMAIL_USER"].ToString(), row["EMAIL_PW"].ToString(), message => _workEmail.Work_Email(message, guid, emlPath), debug))
				{
					_logger.Warn("Profile " + guid + " could not be worked.");
				}
			}
		}
	}
}
