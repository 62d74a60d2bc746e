/*
 * Supplies the My namespace helpers: a console application object and a shortcut to the default
 * settings instance.
 */
using Microsoft.VisualBasic.ApplicationServices;

namespace SERV_EMAIL.My
{
	internal static class MyProject
	{
		public static readonly ConsoleApplicationBase Application = new ConsoleApplicationBase();
	}

	internal static class MySettingsProperty
	{
		public static MySettings Settings
		{
			get
			{
				return MySettings.Default;
			}
		}
	}
}
