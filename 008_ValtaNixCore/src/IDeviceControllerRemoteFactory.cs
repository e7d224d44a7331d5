namespace ValtaNix.Core
{
    /// <summary>
    /// The object the service publishes over remoting; it hands out the service's device
    /// controller.
    /// </summary>
    public interface IDeviceControllerRemoteFactory
    {
        IDeviceController ControllerInstance { get; }
    }
}
