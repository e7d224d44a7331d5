using System;
using System.Diagnostics;
using System.Timers;

namespace Matrox.Utilities.Device
{
	/// <summary>
	/// Represents a Linux Apache daemon and provides methods to run and kill an Apache daemon
	/// </summary>
	public class ApacheDaemon : DaemonBase
	{
		private const string ApacheDamonPath = "/usr/bin/httpd";

		private const string WgetPath = "/usr/bin/wget";

		/// <summary>
		/// Initializes a new instance of the <see cref="Matrox.Utilities.Device.ApacheDaemon"/> class.
		/// </summary>
		/// <param name="interval">The interval of the watch dog in milliseconds.</param>
		public ApacheDaemon(int interval) : base("ApacheDaemon", interval)
		{
		}
		
		/// <summary>
		/// Starts this Apache daemon.
		/// </summary>
		public override bool StartDaemon()
		{
			Process cmd = new Process();

			cmd.StartInfo.FileName = ApacheDamonPath;
			cmd.StartInfo.Arguments = "-k start";
			cmd.StartInfo.UseShellExecute = false;
			cmd.StartInfo.RedirectStandardOutput = true;
			cmd.StartInfo.RedirectStandardError = true;
			cmd.StartInfo.CreateNoWindow = true;

			// The control command's output is not read and its exit is not awaited. True only
			// means the command was launched, not that the server came up.
			cmd.Start();

			return true;
		}

		/// <summary>
		/// Stops this Apache daemon.
		/// </summary>
		public override bool StopDaemon()
		{
			bool result = false;
	
			Process cmd = new Process();

			cmd.StartInfo.FileName = ApacheDamonPath;
			cmd.StartInfo.Arguments = "-k stop";
			cmd.StartInfo.UseShellExecute = false;
			cmd.StartInfo.RedirectStandardOutput = true;
			cmd.StartInfo.RedirectStandardError = true;
			cmd.StartInfo.CreateNoWindow = true;

			cmd.Start();

			// Output is read to the end before WaitForExit, because waiting first can block if the
			// child fills the redirected pipe.
			string output = cmd.StandardOutput.ReadToEnd();
			cmd.WaitForExit();

			// Any output other than this exact message counts as having stopped a running server,
			// including empty output.
			if (output.Contains("httpd (no pid file) not running") == false)
			{
				// We killed an currently running Apache daemon process
				result = true;
			}

			// Stopping the daemon also stops the periodic state check.
			this.VerifyDaemonStateTimer.Stop();

			return result;
		}

		/// <summary>
		/// Verify the state of the Apache daemon
		/// </summary>
		public override bool VerifyDaemonState()
		{
			Process cmd = new Process();

			cmd.StartInfo.FileName = WgetPath;
			cmd.StartInfo.Arguments = "-s http://127.0.0.1/index.html";
			cmd.StartInfo.UseShellExecute = false;
			cmd.StartInfo.RedirectStandardOutput = true;
			cmd.StartInfo.RedirectStandardError = true;
			cmd.StartInfo.CreateNoWindow = true;

			// Health is judged from the connection message that wget writes to standard error, not
			// from its exit code. The check fails if the server listens on a port other than 80 or
			// if that wording changes.
			cmd.Start();

			// redirected error
			string error = cmd.StandardError.ReadToEnd();

			// this assumes the default HTTP port
			bool result = error.Contains("Connecting to 127.0.0.1 (127.0.0.1:80)");

			cmd.WaitForExit();

			return result;
		}

		protected override void ElapsedTimerCallback(object sender, ElapsedEventArgs args)
		{
			this.VerifyDaemonState();
		}
	}
}
