/*
 * Registers the service executable with Windows: RunInstaller(true) lets installation tools find
 * this class, and the constructor's InitializeComponent builds a process installer and a service
 * installer and adds both to Installers.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace SERV_EMAIL
{
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private IContainer components;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[AccessedThroughProperty("ServiceProcessInstaller1")]
		private ServiceProcessInstaller _ServiceProcessInstaller1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[AccessedThroughProperty("ServiceInstaller1")]
		private ServiceInstaller _ServiceInstaller1;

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

		/// <summary>
		/// The service runs as LocalSystem, so the user name and password stay null, and starts
		/// automatically; its name must match the ServiceName set in MyService.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			ServiceProcessInstaller1 = new ServiceProcessInstaller();
			ServiceInstaller1 = new ServiceInstaller();
			ServiceProcessInstaller1.Account = ServiceAccount.LocalSystem;
			ServiceProcessInstaller1.Password = null;
			ServiceProcessInstaller1.Username = null;
			ServiceInstaller1.Description = "Checks and works emails from configured profiles";
			ServiceInstaller1.ServiceName = "DD EmailProfiler";
			ServiceInstaller1.StartType = ServiceStartMode.Automatic;
			Installers.AddRange(new Installer[]
			{
				ServiceProcessInstaller1,
				ServiceInstaller1
			});
		}

		internal virtual ServiceProcessInstaller ServiceProcessInstaller1
		{
			get
			{
				return _ServiceProcessInstaller1;
			}
			// The setter holds a lock on the instance while assigning.
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_ServiceProcessInstaller1 = value;
			}
		}

		internal virtual ServiceInstaller ServiceInstaller1
		{
			get
			{
				return _ServiceInstaller1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_ServiceInstaller1 = value;
			}
		}

		public ProjectInstaller()
		{
			InitializeComponent();
		}
	}
}
