// Stand-in for the maker's logging module, which can't be had here: the members that the service
// calls. Each entry is a timestamped line appended to a dated file in the given folder.
using System;
using System.IO;

namespace DigitalData.Modules.Logging
{
	public class LogConfig
	{
		public enum PathType
		{
			CustomPath
		}

		private static readonly object _lock = new object();

		private readonly string _path;

		public bool Debug { get; set; }

		public LogConfig(PathType pathType, string path, string suffix)
		{
			_path = Directory.CreateDirectory(path).FullName;
		}

		public Logger GetLogger()
		{
			return new Logger { Config = this };
		}

		internal void Write(string level, string message)
		{
			lock (_lock)
			{
				DateTime now = DateTime.Now;
				File.AppendAllText(Path.Combine(_path, now.ToString("yyyy-MM-dd") + ".log"), now.ToString("HH:mm:ss.fff ") + level + " " + message + Environment.NewLine);
			}
		}
	}

	public class Logger
	{
		internal LogConfig Config;

		public void Info(string message)
		{
			Config.Write("INFO", message);
		}

		public void Warn(string message)
		{
			Config.Write("WARN", message);
		}

		public void Error(Exception ex)
		{
			Config.Write("ERROR", ex.ToString());
		}

		public void Debug(string message)
		{
			if (Config.Debug)
			{
				Config.Write("DEBUG", message);
			}
		}
	}
}
