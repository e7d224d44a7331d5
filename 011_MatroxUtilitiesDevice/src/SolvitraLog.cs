using System;
using System.Text;
using System.Globalization;
using System.IO;
using System.Threading;


namespace Matrox.Utilities.Device
{
	/// <summary>
	/// Proxy class for system log. Sends messages to the specified logfile and can be called from multiple processes at a time.
	/// </summary>
	public static class SolvitraLog
	{
		private static SolvitraLogConfig logConfig;

		static SolvitraLog()
		{
			// Used until a caller assigns LogConfig.
			LogConfig = new SolvitraLogConfig("/rw/log/mono/SolvitraLogs.log", "Default source");
		}

		/// <summary>
		/// Gets the current log config.
		/// </summary>
		public static SolvitraLogConfig LogConfig
		{
			get { return logConfig; }
			set { logConfig = value; }
		}

		/// <summary>
		/// Writes a message to log file.
		/// </summary>
		/// <param name="message">Message to send</param>
		public static void Write(string message)
		{
			bool success = false;

			// every call closes the writer to be thread-friendly
			if (!Directory.Exists(LogConfig.LogDirectory))
			{
				Directory.CreateDirectory((LogConfig.LogDirectory));
			}
			
			// Only the WriteLine below is retried. Opening the file here can throw to the caller.
			StreamWriter sw = new StreamWriter(new FileStream(LogConfig.LogPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
			
			// The timestamp uses the current culture's date format, so its layout depends on the
			// locale.
			string logMessage = string.Format(CultureInfo.CurrentCulture, "[{0}] {1}: {2}", DateTime.Now.ToString(), LogConfig.Source, message);
			// Retries every 10 ms with no limit until the write succeeds.
			while(!success)
			{
				try
				{
					sw.WriteLine(logMessage);
					success = true;
				}
				catch(IOException)
				{
					Thread.Sleep(10);
				}
			}
			
			sw.Close();
		}

	}

	/// <summary>
	/// Configuration for SolvitraLog. Specifies the log path and the source of the messages.
	/// </summary>
	public class SolvitraLogConfig
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Matrox.Utilities.Device.SolvitraLogConfig"/> class
		/// </summary>
		/// <param name="path">Path to the logfile</param>
		/// <param name="source">Source of logs (eg process name)</param>
		public SolvitraLogConfig(string path, string source)
		{
			LogPath = path;
			LogDirectory = Path.GetDirectoryName(path);
			Source = source;
		}

		/// <summary>
		/// Gets the log path.
		/// </summary>
		/// <value>The log path.</value>
		public string LogPath
		{
			get;
			private set;
		}
		/// <summary>
		/// Gets the log directory.
		/// </summary>
		/// <value>The log directory.</value>
		public string LogDirectory
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the logger source, usually the name of the program.
		/// </summary>
		/// <value>The source.</value>
		public string Source
		{
			get;
			private set;
		}
	}
}
