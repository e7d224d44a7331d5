/*
 * Carries the device an event is about, fixed when the object is constructed.
 */
using System;

namespace ValtaNix.Service
{
	[Serializable]
	public class BasicDeviceEventArgs :	EventArgs
	{
		public BasicDeviceEventArgs( BasicDeviceInfo device )	{ Device=device; }
		public BasicDeviceInfo	Device { get; private set; }
	}
}
