/*
 * Runs the email profiler as a Windows service that processes configured mail profiles on a
 * background thread. OnStart reads the settings, sets up logging and the helper objects and checks
 * the database, and only then starts a timer and a first run. Each timer tick calls Thread_Run,
 * which starts RUN_THREAD on the shared BackgroundWorker, and Thread1_Completed reports
 * cancellations or errors afterwards.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using DigitalData.EMLProfiler;
using DigitalData.Modules.Logging;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SERV_EMAIL.My;

namespace SERV_EMAIL
{
	[DesignerGenerated]
	public class MyService : System.ServiceProcess.ServiceBase
	{
		private BackgroundWorker _threadRunner;

		private LogConfig MyLogger;

		private Logger Logger;

		private clsDatabase _database;

		private clsEmail _email;

		private clsWindream_allgemein _windream;

		private clsWorkEmail _workmail;

		private IContainer components;

		public MyService()
		{
			InitializeComponent();
		}

		protected override void OnStart(string[] args)
		{
			try
			{
				// Log files go to a Log folder beside the executable; this comes first because
				// every later step writes through Logger.
				MyLogger = new LogConfig(LogConfig.PathType.CustomPath, Path.Combine(MyProject.Application.Info.DirectoryPath, "Log"), null);
				Logger = MyLogger.GetLogger();
				Logger.Info("## Service started  ## ");
				// Without a connection string nothing else is created, so no timer or worker ever
				// runs.
				if (string.IsNullOrEmpty(MySettingsProperty.Settings.MyConnectionString))
				{
					Logger.Warn("NO CONNECTIONSTRING CONFIGURED.");
				}
				else
				{
					_database = new clsDatabase(MyLogger, MySettingsProperty.Settings.MyConnectionString);
					_email = new clsEmail(MyLogger);
					_workmail = new clsWorkEmail(MyLogger, MySettingsProperty.Settings.MyConnectionString, MySettingsProperty.Settings.FB_DATASOURCE, MySettingsProperty.Settings.FB_DATABASE, MySettingsProperty.Settings.FB_USER, MySettingsProperty.Settings.FB_PW);
					// Only an Init result that compares equal to false stops startup here; any
					// other result lets the timer and worker start.
					if (Operators.ConditionalCompareObjectEqual(_database.Init(MySettingsProperty.Settings.MyConnectionString), false, false))
					{
						Logger.Warn("ATTENTION: No Connection was established!");
					}
					else
					{
						if (!ClassCurrent.LOG_ERRORS_ONLY)
						{
							MyLogger.Debug = true;
						}
						else
						{
							MyLogger.Debug = false;
						}
						_threadRunner = new BackgroundWorker();
						_threadRunner.WorkerReportsProgress = true;
						_threadRunner.WorkerSupportsCancellation = true;
						_threadRunner.DoWork += new DoWorkEventHandler(RUN_THREAD);
						_threadRunner.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Thread1_Completed);
						System.Timers.Timer timer = new System.Timers.Timer();
						timer.Elapsed += (timerSender, timerArgs) => Thread_Run();
						// The setting is in minutes: a value of 5 gives 5 * 60000 = 300000 ms;
						// checked arithmetic turns an overflow into an exception handled by the
						// catch below, before the timer is enabled.
						timer.Interval = checked(ClassCurrent.TIMER_INTERVALL * 60000);
						timer.Enabled = true;
						Logger.Info("...Timer started.");
						// The first run starts at once instead of waiting a full interval for the
						// first tick.
						_threadRunner.RunWorkerAsync();
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				// The event log entry is written even when Logger was never created, which is why
				// the logger call below is null-conditional.
				EventLog.WriteEntry(ServiceName, ex.ToString(), EventLogEntryType.Error);
				Logger?.Error(ex);
				ProjectData.ClearProjectError();
			}
		}

		public void Thread_Run()
		{
			// Ticks that arrive while a run is still busy are dropped, so runs never overlap on
			// this worker.
			if (!_threadRunner.IsBusy)
			{
				_threadRunner.RunWorkerAsync();
			}
		}

		public void RUN_THREAD(object sender, DoWorkEventArgs e)
		{
			try
			{
				bool debug = false;
				Logger.Info("## running thread......");
				// A fresh worker is built for every run from the current settings, with debug mode
				// fixed to false.
				clsWorker worker = new clsWorker(MyLogger, MySettingsProperty.Settings.MyConnectionString, 0, MySettingsProperty.Settings.FB_DATASOURCE, MySettingsProperty.Settings.FB_DATABASE, MySettingsProperty.Settings.FB_USER, MySettingsProperty.Settings.FB_PW, "");
				worker.Start_WorkingProfiles(debug);
			}
			catch (Exception ex)
			{
				// Exceptions are logged here, so they do not reach Thread1_Completed as e.Error.
				ProjectData.SetProjectError(ex);
				Logger.Error(ex);
				ProjectData.ClearProjectError();
			}
		}

		protected override void OnStop()
		{
			Logger?.Info("## Service was stopped manually. ##");
			Logger?.Warn("## Service was stopped manually. ##");
		}

		private void Thread1_Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				// Cancellation is checked before the error; a run that ends normally writes
				// nothing.
				if (e.Cancelled)
				{
					EventLog.WriteEntry("DD EmailProfiler", "The thread was cancelled!", EventLogEntryType.Error);
					Logger.Warn("## The thread was cancelled.");
				}
				else if (e.Error != null)
				{
					EventLog.WriteEntry("DD EmailProfiler", "Unexpected error in thread!", EventLogEntryType.Error);
					Logger.Warn("Unexpected error in thread: " + e.Error.Message);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				Logger.Error(ex);
				ProjectData.ClearProjectError();
			}
		}

		[DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		[MTAThread]
		[DebuggerNonUserCode]
		public static void Main()
		{
			ServiceBase[] servicesToRun = new ServiceBase[] { new MyService() };
			ServiceBase.Run(servicesToRun);
		}

		/// <summary>
		/// AutoLog is off, so the base class writes no automatic start and stop event log entries;
		/// the name must match the installer's ServiceName.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			AutoLog = false;
			ServiceName = "DD EmailProfiler";
		}
	}
}
