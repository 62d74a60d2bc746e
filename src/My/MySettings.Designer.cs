using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;

namespace SERV_EMAIL.My
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.7.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal sealed class MySettings : ApplicationSettingsBase
	{
		private static MySettings defaultInstance = (MySettings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new global::SERV_EMAIL.My.MySettings());

		public MySettings()
		{
		}

		public static MySettings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("Data Source=172.24.12.41\\tests;Initial Catalog=DD_ECM_TEST;Persist Security Info=True;User ID=sa;Password=<password>")]
		[SpecialSetting(SpecialSetting.ConnectionString)]
		public string MyConnectionString
		{
			get
			{
				return Conversions.ToString(this["MyConnectionString"]);
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("172.24.12.41")]
		public string FB_DATASOURCE
		{
			get
			{
				return Conversions.ToString(this["FB_DATASOURCE"]);
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("172.24.12.41:E:\\DB\\Firebird\\Databases\\EDMI_TEMPLATE\\EDMI_MASTER.FDB")]
		public string FB_DATABASE
		{
			get
			{
				return Conversions.ToString(this["FB_DATABASE"]);
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("sysdba")]
		public string FB_USER
		{
			get
			{
				return Conversions.ToString(this["FB_USER"]);
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("<password>")]
		public string FB_PW
		{
			get
			{
				return Conversions.ToString(this["FB_PW"]);
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("True")]
		public bool LOGERRORS_ONLY
		{
			get
			{
				return Conversions.ToBoolean(this["LOGERRORS_ONLY"]);
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("5")]
		public int TIMER_INTERVALL
		{
			get
			{
				return Conversions.ToInteger(this["TIMER_INTERVALL"]);
			}
		}
	}
}
