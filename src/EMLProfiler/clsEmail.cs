/*
 * Walks every message in an IMAP account's INBOX with MailKit and hands each one to a callback
 * supplied by the caller. Messages the callback accepts are flagged as deleted. A single expunge
 * at the end removes them, unless keepMessages is set. Any failure is logged and reported as
 * false.
 */
using System;
using DigitalData.Modules.Logging;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace DigitalData.EMLProfiler
{
	public class clsEmail
	{
		private readonly Logger _logger;

		public clsEmail(LogConfig logConfig)
		{
			_logger = logConfig.GetLogger();
		}

		// Deletes the mails of the INBOX that workMessage worked, unless keepMessages is set.
		public bool Work_Inbox(string server, int port, string user, string password, Func<MimeMessage, bool> workMessage, bool keepMessages)
		{
			try
			{
				using (ImapClient client = new ImapClient())
				{
					client.Connect(server, port, SecureSocketOptions.Auto);
					client.Authenticate(user, password);
					client.Inbox.Open(FolderAccess.ReadWrite);
					foreach (UniqueId uid in client.Inbox.Search(SearchQuery.All))
					{
						// A false result from workMessage leaves the message unflagged, so it
						// stays in the INBOX.
						if (workMessage(client.Inbox.GetMessage(uid)) && !keepMessages)
						{
							client.Inbox.AddFlags(uid, MessageFlags.Deleted, true);
						}
					}
					client.Inbox.Expunge();
					client.Disconnect(true);
				}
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
