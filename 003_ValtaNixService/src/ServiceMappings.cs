namespace ValtaNix.Service
{
	using AutoMapper;

	using Core = ValtaNix.Core;
	using Types = Garvevik.Types;

	/// <summary>
	/// The AutoMapper maps ServiceDeviceController uses between the device types (Garvevik.Types), the
	/// service's own types and the remoted model (ValtaNix.Core). Members map by name; nested data classes
	/// get their maps on first use.
	/// </summary>
	internal static class ServiceMappings
	{
		public static void Initialize()
		{
			Mapper.Initialize(cfg =>
			{
				cfg.CreateMissingTypeMaps = true;

				cfg.CreateMap<Types.Result, Core.Result>();
				cfg.CreateMap<Types.SystemTime, Core.SystemTime>().ReverseMap();
				cfg.CreateMap<Types.VideoParameters, Core.VideoParameters>();

				cfg.CreateMap<Types.DeviceInfoData, Core.DeviceInfoData>()
					.Include<Types.EncoderInfoData, Core.EncoderInfoData>()
					.Include<Types.DecoderInfoData, Core.DecoderInfoData>();
				cfg.CreateMap<Types.EncoderInfoData, Core.EncoderInfoData>();
				cfg.CreateMap<Types.DecoderInfoData, Core.DecoderInfoData>();

				cfg.CreateMap<Types.DeviceSettingsData, Core.DeviceSettingsData>()
					.Include<Types.EncoderSettingsData, Core.EncoderSettingsData>()
					.Include<Types.DecoderSettingsData, Core.DecoderSettingsData>();
				cfg.CreateMap<Types.EncoderSettingsData, Core.EncoderSettingsData>().ReverseMap();
				cfg.CreateMap<Types.DecoderSettingsData, Core.DecoderSettingsData>().ReverseMap();
				cfg.CreateMap<Core.DeviceSettingsExtraData, Types.DeviceSettingsExtraData>();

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

				cfg.CreateMap<FileUpload, Core.FileUpload>();
			});
		}
	}
}
