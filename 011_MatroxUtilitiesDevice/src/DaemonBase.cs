using System.Timers;

namespace Matrox.Utilities.Device
{
	/// <summary>
	/// Represents a base class to create a Linux daemon.
	/// </summary>
	public class DaemonBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Matrox.Utilities.Device.DaemonBase"/> class.
		/// </summary>
		/// <param name="name">The name of the daemon.</param>
		/// <param name="interval">The interval of the watch dog in milliseconds.</param>
		public DaemonBase(string name, int interval)
		{
			this.Name = name;

			this.VerifyDaemonStateTimer = new System.Timers.Timer();
			this.VerifyDaemonStateTimer.Interval = interval;
			this.VerifyDaemonStateTimer.Elapsed += this.ElapsedTimerCallback;
			// Enabling here starts the timer before any derived constructor body runs. AutoReset
			// makes it fire again every interval until Stop is called.
			this.VerifyDaemonStateTimer.Enabled = true;
			this.VerifyDaemonStateTimer.AutoReset = true;
		}

		/// <summary>
		/// Gets the name of the daemon
		/// </summary>
		public string Name
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// Gets the Timer that is periodically used to verify the state of the daemon
		/// </summary>
		protected System.Timers.Timer VerifyDaemonStateTimer
		{
			get;
			private set;
		}

		/// <summary>
		/// These defaults report success, so a derived daemon only overrides the operations it
		/// supports.
		/// </summary>
		public virtual bool StartDaemon()
		{
			return true;
		}

		public virtual bool StopDaemon()
		{
			return true;
		}

		public virtual bool VerifyDaemonState()
		{
			return true;
		}

		protected virtual void ElapsedTimerCallback(object sender, ElapsedEventArgs args)
		{
		}
	}
}
