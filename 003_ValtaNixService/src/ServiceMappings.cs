namespace ValtaNix.Service
{
	using AutoMapper;

	using Core = ValtaNix.Core;
	using Types = Garvevik.Types;

	/// <summary>
	/// The AutoMapper maps ServiceDeviceController uses between the device types (Garvevik.Types), the
	/// service's own types and the remoted model (ValtaNix.Core). Members map by name, each map made on
	/// first use from the runtime type of the source.
	/// </summary>
	internal static class ServiceMappings
	{
		public static void Initialize()
		{
			Mapper.Initialize(cfg =>
			{
				cfg.CreateMissingTypeMaps = true;

				// Statistics arrays are mapped element by element from the base type: each element
				// goes through the map of its own (encoder or decoder) type.
				cfg.CreateMap<Types.DeviceStatistics, Core.DeviceStatistics>()
					.Include<Types.EncoderStatistics, Core.EncoderStatistics>()
					.Include<Types.DecoderStatistics, Core.DecoderStatistics>();
				cfg.CreateMap<Types.EncoderStatistics, Core.EncoderStatistics>();
				cfg.CreateMap<Types.DecoderStatistics, Core.DecoderStatistics>();
				cfg.CreateMap<Types.DeviceStatistics, Core.EncoderStatistics>()
					.ConvertUsing((source, destination, context) => context.Mapper.Map<Core.EncoderStatistics>(source));
				cfg.CreateMap<Types.DeviceStatistics, Core.DecoderStatistics>()
					.ConvertUsing((source, destination, context) => context.Mapper.Map<Core.DecoderStatistics>(source));
			});
		}
	}
}
