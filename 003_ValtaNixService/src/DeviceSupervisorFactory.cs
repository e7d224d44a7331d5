using System;
using log4net;

namespace ValtaNix.Service
{
	public class DeviceSupervisorFactory : MarshalByRefObject
	{
        public const string ChannelName = "DeviceSupervisorChannel", Uri = "DeviceSupervisor.rem";
        private DeviceSupervisor supervisor;

        public DeviceSupervisorFactory()
        {
            supervisor = DeviceSupervisor.Instance;
        }
        
        public IDeviceSupervisor Instance { get { return supervisor; } }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
