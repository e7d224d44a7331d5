using System;
using System.Threading;
using System.Threading.Tasks;
using Mono.Unix;
using Mono.Unix.Native;


namespace Matrox.Utilities.Device
{
	/// <summary>
	/// Represents the mothod to be called when a WatchDogListener requests to be terminated
	/// </summary>
	public delegate bool WatchdogListenerHandler();

	/// <summary>
	/// A WatchdogListener waits for wait handle signals and processes them to provide a
	/// "health check" mechanism that is used by the watchdog 
	/// </summary>
	public class WatchdogListener : IDisposable
	{
		private  EventWaitHandle processAliveRequestWaitHandle;
		private  EventWaitHandle processLifeSignWaitHandle;
		private  EventWaitHandle stopProcessWaitHandle;
		private  EventWaitHandle cleanupDoneWaitHandle;

		private WatchdogListenerHandler onCleanupHandler;
		
		private WatchdogListenerHandler onRoutineCheckHandler;

		private bool disposed = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="Matrox.Utilities.Device.WatchdogListener"/> class.
		/// </summary>
		/// <param name="processName">Name of the process to monitor that acquires this instance.</param>
		/// <param name="cleanupHandler">The method to call when a request to stop the process has been received</param>
		/// <param name="routineCheckHandler">The method to routinely call to ensure the host process is still running properly</param>
		/// <exception cref="ArgumentException">
		/// Invalid <paramref name="processName"/> parameter.
		/// </exception>
		public WatchdogListener(string processName, WatchdogListenerHandler cleanupHandler, WatchdogListenerHandler routineCheckHandler)
		{
			// Named events, so any party opening the same names refers to the same four events.
			// All are manual-reset and start unsignalled.
			processAliveRequestWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.AliveRequest." + processName);
			processLifeSignWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.LifeSign." + processName);
			stopProcessWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.StopProcess." + processName);
			cleanupDoneWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.CleanupDone." + processName);
			onCleanupHandler = cleanupHandler;
			onRoutineCheckHandler = routineCheckHandler;
		}

		/// <summary>
		/// Starts listening for WaitHandle signals and reacts to them appropriately;
		/// relays any requests to stop the program to the supplied cleanupHandler before
		/// exiting the method
		/// </summary>
		public void Run()
		{
			// Blocks the calling thread until a stop request arrives, by event or SIGTERM.
			if (disposed)
			{
				throw new ObjectDisposedException("WatchdogListener");
			}

			RegisterSignal();
		
			// WaitAny returns the lowest signalled index, so a pending stop request wins over an
			// alive request.
			EventWaitHandle[] waitHandles = { stopProcessWaitHandle, processAliveRequestWaitHandle };

			bool stopListening = false;
			
			while (!stopListening)
			{
				switch (WaitHandle.WaitAny(waitHandles))
				{
				case 0: // stopProcessWaitHandle
					// Call the cleanup handler before exiting to perform any necessary cleanup
					if (onCleanupHandler != null)
					{
						// The return value is ignored. CleanupDone is set only after this returns,
						// so a waiter cannot continue before cleanup ends. An exception here
						// leaves it unset.
						onCleanupHandler();
					}
		
					// Exit the loop and the application
					stopListening = true;
	
					// Signal to the watchdog that cleanup is complete and it can continue
					cleanupDoneWaitHandle.Set();
				
					break;
				case 1: // processAliveRequestWaitHandle
					// Reset the wait handle because it is a mannual-reset event
					processAliveRequestWaitHandle.Reset();
		
					if (onRoutineCheckHandler != null)
					{
						// Provide the return value of the routineCheckHandler as the output of this program instance
						if (onRoutineCheckHandler())
						{
							// LifeSign is set only when the check returns true, and this class
							// never resets it. With no routine handler, requests are cleared but
							// never answered.
							processLifeSignWaitHandle.Set();
						}
					}
					break;
				}
			}
		}


		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or
		/// resetting resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name='disposing'>
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c>
		/// to release only unmanaged resources.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// The disposed flag is set either way, so Run throws afterwards.
			if (disposing)
			{
				if (processAliveRequestWaitHandle != null)
				{
					processAliveRequestWaitHandle.Dispose();
				}
				if (processLifeSignWaitHandle != null)
				{
					processLifeSignWaitHandle.Dispose();
				}
				if (stopProcessWaitHandle != null)
				{
					stopProcessWaitHandle.Dispose();
				}
				if (cleanupDoneWaitHandle != null)
				{
					cleanupDoneWaitHandle.Dispose();
				}
			}
			// Indicate that the instance has been disposed.
			disposed = true;
		}

		private void RegisterSignal()
		{
			// SIGTERM is turned into the stop event, so a termination goes through the same
			// cleanup handler path. Each Run call starts another waiting task.
			var signals = new[] { new UnixSignal(Signum.SIGTERM) };

			Task.Factory.StartNew(delegate {
				int index = UnixSignal.WaitAny (signals, -1);
				Signum signal = signals[index].Signum;
				
				if (stopProcessWaitHandle != null)
				{
					stopProcessWaitHandle.Set();
				}
			});
		}
	}
}
