/*
 * Integration tests that run the built service and the EMLProfiler classes against live IMAP,
 * MySQL and Firebird servers. They read connection settings from the service executable's config
 * file. Each test gets its own temp folder for logs and saved mails. Dispose deletes every profile
 * except GUID 1 and reactivates all of them. Mails are added with a GUID subject so each one can
 * be found again.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using DigitalData.EMLProfiler;
using DigitalData.Modules.Logging;
using FirebirdSql.Data.FirebirdClient;
using MailKit;
using MailKit.Net.Imap;
using MimeKit;
using Xunit;

namespace SERV_EMAIL.Tests
{
	// Runs against stubs/hosts.sh's hosts and profile 1.
	public class ServiceTests : IDisposable
	{
		private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SERV_EMAIL.exe");

		/// <summary>
		/// Reads the applicationSettings section of the service executable's config, not the test
		/// assembly's own config.
		/// </summary>
		private static readonly ClientSettingsSection Settings = (ClientSettingsSection)ConfigurationManager.OpenExeConfiguration(Exe).GetSection("applicationSettings/SERV_EMAIL.My.MySettings");

		private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		private readonly LogConfig _logConfig;

		private readonly clsDatabase _database;

		public ServiceTests()
		{
			_logConfig = new LogConfig(LogConfig.PathType.CustomPath, _folder, null);
			_database = new clsDatabase(_logConfig, Setting("MyConnectionString"));
		}

		public void Dispose()
		{
			_database.ExecuteNonQuery("DELETE FROM EMLP_PROFILES WHERE GUID > 1; UPDATE EMLP_PROFILES SET ACTIVE = 1");
		}

		private static string Setting(string name)
		{
			return Settings.Settings.Get(name).Value.ValueXml.InnerText;
		}

		private static int Inbox(MimeMessage append = null)
		{
			using (ImapClient client = new ImapClient())
			{
				client.Connect("127.0.0.1", 143);
				client.Authenticate("emlp", "emlp_mail");
				client.Inbox.Open(FolderAccess.ReadWrite);
				if (append != null)
				{
					client.Inbox.Append(append);
				}
				return client.Inbox.Count;
			}
		}

		private static string PutMail()
		{
			MimeMessage message = new MimeMessage { Subject = Guid.NewGuid().ToString(), Body = new TextPart { Text = "Hello" } };
			Inbox(message);
			return message.Subject;
		}

		private static void WaitFor(Func<bool> done)
		{
			// Polls up to 120 times at 500 ms intervals, then gives up silently after about a
			// minute; callers assert afterwards.
			for (int i = 0; i < 120 && !done(); i++)
			{
				Thread.Sleep(500);
			}
		}

		private static string ReadLog(string folder)
		{
			return string.Concat(Directory.GetFiles(folder, "*.log").Select(File.ReadAllText));
		}

		private int AddProfile(string password, bool active)
		{
			// The INSERT returns no rows, so the filled table is the SELECT's single row, which
			// holds the new auto-increment GUID.
			return Convert.ToInt32(_database.GetDatatable("INSERT INTO EMLP_PROFILES VALUES (NULL, '127.0.0.1', 143, 'emlp', @p0, @p1, @p2); SELECT LAST_INSERT_ID()", password, _folder, active).Rows[0][0]);
		}

		private void Work(int profileId)
		{
			// An empty emlPath makes the worker use each profile's EML_PATH. Passing false lets
			// worked mails be deleted.
			new clsWorker(_logConfig, Setting("MyConnectionString"), profileId, Setting("FB_DATASOURCE"), Setting("FB_DATABASE"), Setting("FB_USER"), Setting("FB_PW"), "").Start_WorkingProfiles(false);
		}

		[Fact]
		public void Installer_InstallsTheServiceUnderItsName()
		{
			ServiceInstaller service = new ProjectInstaller().Installers.OfType<ServiceInstaller>().Single();
			Assert.Equal(new MyService().ServiceName, service.ServiceName);
		}

		[Fact]
		public void Service_WorksTheMailsOfItsFirstPassAndStops()
		{
			string log = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Exe), "Log")).FullName;
			string[] subjects = { PutMail(), PutMail() };
			Array.ForEach(Directory.GetFiles(log), File.Delete);
			// mono-service writes its process id to the lock file, which the finally block hands
			// to kill.
			Process.Start("mono-service", "-l:" + _folder + "/lock " + Exe).WaitForExit();
			try
			{
				WaitFor(() => Inbox() == 0);
				// Except keeps any subject that is missing from the saved .eml files, so an empty
				// result means both mails were archived.
				Assert.Empty(subjects.Except(Directory.GetFiles("/var/lib/serv_email/eml").Select(file => MimeMessage.Load(file).Subject)));
				Assert.Contains("## Service started  ##", ReadLog(log));
				using (FbConnection connection = new FbConnection("DataSource=" + Setting("FB_DATASOURCE") + ";Database=" + Setting("FB_DATABASE") + ";User=" + Setting("FB_USER") + ";Password=" + Setting("FB_PW")))
				{
					connection.Open();
					foreach (string subject in subjects)
					{
						FbCommand command = new FbCommand("SELECT MESSAGE_ID FROM EDMI_EMAILS WHERE SUBJECT = @SUBJECT", connection);
						command.Parameters.AddWithValue("@SUBJECT", subject);
						// Ties the two stores together: the Firebird row found by subject yields
						// the Message-ID, which must appear exactly once in profile 1's MySQL
						// history.
						Assert.Equal(1, _database.GetDatatable("SELECT * FROM EMLP_HISTORY WHERE PROFILE_ID = 1 AND MESSAGE_ID = @p0", command.ExecuteScalar()).Rows.Count);
					}
				}
			}
			finally
			{
				Process.Start("kill", File.ReadAllText(_folder + "/lock")).WaitForExit();
			}
			// kill returns before the service has shut down, so the test waits for the stop line
			// to be logged.
			WaitFor(() => ReadLog(log).Contains("## Service was stopped manually. ##"));
			Assert.Contains("## Service was stopped manually. ##", ReadLog(log));
			// A log folder that can't be made leaves the service running, idle.
			Directory.Delete(log, true);
			File.Create(log).Dispose();
			Process idle = Process.Start("mono-service", "--no-daemon -l:" + _folder + "/idle " + Exe);
			// --no-daemon keeps the process in the foreground, so a process still running after
			// five seconds shows it did not exit.
			bool exited = idle.WaitForExit(5000);
			File.Delete(log);
			Assert.False(exited);
			idle.Kill();
		}

		[Fact]
		public void Database_InitRefusesAWrongLogin()
		{
			// A trailing character changes the last value in the connection string, so the open
			// fails.
			string connectionString = Setting("MyConnectionString") + "x";
			Assert.False(new clsDatabase(_logConfig, connectionString).Init(connectionString));
		}

		[Fact]
		public void Worker_LogsAFailedProfileAndWorksTheNext()
		{
			PutMail();
			// With profile 1 inactive, only the two new profiles run, in GUID order. The wrong
			// password fails first, and the next profile still empties the inbox.
			_database.ExecuteNonQuery("UPDATE EMLP_PROFILES SET ACTIVE = 0");
			int refused = AddProfile("wrong", true);
			AddProfile("emlp_mail", true);
			Work(0);
			Assert.Contains("Profile " + refused + " could not be worked.", ReadLog(_folder));
			Assert.Equal(0, Inbox());
		}

		[Fact]
		public void Worker_WorksOnlyThePickedActiveProfile()
		{
			PutMail();
			int inactive = AddProfile("emlp_mail", false);
			int picked = AddProfile("emlp_mail", true);
			// Picking the inactive profile works nothing, so the mail stays; picking the active
			// one then empties the inbox.
			Work(inactive);
			Assert.Equal(1, Inbox());
			Work(picked);
			Assert.Equal(0, Inbox());
		}
	}
}
