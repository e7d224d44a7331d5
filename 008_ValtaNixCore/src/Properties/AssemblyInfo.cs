using System.Runtime.CompilerServices;

// The tests reach CoreDeviceController, which only DeviceControllerFactory creates
[assembly: InternalsVisibleTo("ValtaNix.Core.Tests")]
