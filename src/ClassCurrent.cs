/*
 * Exposes two stored application settings, the error-only logging flag and the timer interval, as
 * read-only static properties.
 */
using SERV_EMAIL.My;

namespace SERV_EMAIL
{
	internal static class ClassCurrent
	{
		public static bool LOG_ERRORS_ONLY
		{
			get
			{
				return MySettingsProperty.Settings.LOGERRORS_ONLY;
			}
		}

		public static int TIMER_INTERVALL
		{
			get
			{
				return MySettingsProperty.Settings.TIMER_INTERVALL;
			}
		}
	}
}
