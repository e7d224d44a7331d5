using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using log4net;

using Matrox.Utilities;

using Garvevik.WebServiceModel;

using ValtaNix.Core;

using ServiceStack.Plugins.ProtoBuf;
using ServiceStack.ServiceClient.Web;
using ServiceStack.ServiceHost;

using AutoMapper;

using Decoder = ValtaNix.Core.Decoder;
using Encoder = ValtaNix.Core.Encoder;

namespace ValtaNix.Service
{
	/// <summary>
	/// Remoted controller. Each device call resolves the serial to a URL through Supervisor, sends
	/// one ServiceStack request with the caller's credentials, and maps the types between Garvevik
	/// and ValtaNix.Core.
	/// </summary>
	public sealed class ServiceDeviceController : MarshalByRefObject, IDeviceController, IDisposable
	{
		#region Construction

		public ServiceDeviceController()
			: base()
		{
			// A Thread is a foreground thread by default. This one runs until Dispose queues the
			// exit element, so a controller that is never disposed keeps the process from exiting.
			this.fileTransferUpdateLoopThread = new Thread(this.FileUploadUpdateProcessor);
			this.fileTransferUpdateLoopThread.Name = "FileUploadUpdateProcessor";
			this.fileTransferUpdateLoopThread.Start();
		}

		#endregion

		#region Remoting

		/// <summary>
		/// A null lease means the remoted instance never expires, however long clients go between
		/// calls.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (!this.fileUploadUpdates.IsAddingCompleted)
			{
				try
				{
					// Force closure of file transfer update loop by adding a special element
					this.fileUploadUpdates.Add(new FileTransferProgress(ServiceDeviceController.ExitUploadUpdateLoopID,
						string.Empty, 0, 0));

					if (this.fileTransferUpdateLoopThread != null)
					{
						// Waits at most 30000 ms for the consumer to work through everything
						// queued before the exit element.
						this.fileTransferUpdateLoopThread.Join(30000);
					}
				}
				catch (InvalidOperationException ioEx)
				{
					// Add fails if IsAddingCompleted == true, which happens if CompleteAdding has been called by some other thread;
					// do nothing in this case since we're trying to dispose anyway.
				}
			}

			this.fileUploadUpdates.Dispose();
			this.fileUploadUpdates = null;
		}

		#endregion

		#region Service Model

		/// <summary>
		/// Must be set before any public member is used and before the first progress update
		/// arrives; every device call and lookup goes through it.
		/// </summary>
		internal DeviceSupervisor Supervisor { get; set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Try to perform contact to a device whose IP address has been explicitly specified by the user.
		/// </summary>
		public void TryContactDevice(IPAddress address)
		{
			this.Supervisor.ContactDevice(address, null);
		}

		public Result RemoveDevice(Device device)
		{
			string serial = ServiceDeviceController.GetSerial(device);

			if (serial == null)
			{
				return new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage);
			}

			// Only the supervisor's record is removed; the device itself is not contacted.
			bool success = this.Supervisor.RemoveDevice(serial);

			return new Result(success ? ResultValue.Success : ResultValue.Fail, ResultSource.ControlService);
		}

		/// <summary>
		/// Applies a device settings structure to a given decoder
		/// </summary>
		/// <param name="decoder">Decoder device to which to apply the settings.</param>
		public ResultCollection Apply(Decoder decoder, DecoderSettingsData settings, string userName, char[] password)
		{
			string serial = ServiceDeviceController.GetSerial(decoder);

			if (serial == null)
			{
				return new ResultCollection(new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage));
			}

			// Decoders always get an empty extra-data object; only the encoder overload passes
			// caller extra data.
			Garvevik.Types.DecoderSettingsData mappedSettings = Mapper.Map<Garvevik.Types.DecoderSettingsData>(settings);

			Garvevik.Types.ResultCollection results =
				this.ApplyToDevice(serial, mappedSettings, new Garvevik.Types.DeviceSettingsExtraData(), userName, password);

			return Mapper.Map<ResultCollection>(results);
		}

		/// <summary>
		/// Applies a device settings structure to a given encoder.
		/// </summary>
		/// <param name="encoder">Encoder device to which to apply the settings.</param>
		public ResultCollection Apply(Encoder encoder, EncoderSettingsData settings, string userName, char[] password)
		{
			// Forwards with an empty extra-data object.
			return Apply(encoder, settings, new Core.DeviceSettingsExtraData(), userName, password);
		}

		public ResultCollection Apply(
			Encoder encoder,
			EncoderSettingsData settings,
			DeviceSettingsExtraData extraData,
			string userName,
			char[] password)
		{
			string serial = ServiceDeviceController.GetSerial(encoder);

			if (serial == null)
			{
				return new ResultCollection(new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage));
			}

			Garvevik.Types.EncoderSettingsData mappedSettings = Mapper.Map<Garvevik.Types.EncoderSettingsData>(settings);
			Garvevik.Types.DeviceSettingsExtraData mappedData = Mapper.Map<Garvevik.Types.DeviceSettingsExtraData>(extraData);
			Garvevik.Types.ResultCollection results = this.ApplyToDevice(serial, mappedSettings, mappedData, userName, password);
			
			return Mapper.Map<ResultCollection>(results);
		}

		/// <summary>
		/// Reboot the specified device
		/// </summary>
		public Result Reboot(Device device, string userName, char[] password)
		{
			string serial = ServiceDeviceController.GetSerial(device);

			if (serial == null)
			{
				return new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage);
			}

			// Stays FailDeviceNotFound when the supervisor has no URL for the serial; no request
			// is sent in that case.
			Garvevik.Types.Result result = new Garvevik.Types.Result(
				Garvevik.Types.ResultValue.FailDeviceNotFound,
				Garvevik.Types.ResultSource.WebService);

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (!String.IsNullOrEmpty(serviceURLToDevice))
			{
				using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
				{
					// The SecureString must be built before the array is zeroed below; swapping
					// the two would send an empty password. The caller's array comes back cleared
					// and cannot be reused for a second call.
					using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(password))
					{
						// clear the caller's copy of the password - stored in cleartext in caller's memory
						Array.Clear(password, 0, password.Length);

						client.Credentials = new NetworkCredential(userName, securePassword);

						try
						{
							Log.DebugFormat("[DevCallTrace] SN<{0}> POST CommandReboot called.", serial);
							result = client.Post<Garvevik.Types.Result>(new Garvevik.WebServiceModel.CommandReboot());
							Log.DebugFormat("[DevCallTrace] SN<{0}> POST CommandReboot returned.", serial);
						}
						catch (Exception ex)
						{
							result = ServiceDeviceController.HandleWebServiceException(ex, serial, "POST CommandReboot");
						}
					}
				}
			}

			if (!result.IsSuccess)
			{
				Log.WarnFormat("[DevCall] POST Reboot command to <{0}> failed: {1}.", serial, result);
			}

			return Mapper.Map<Result>(result);
		}

		/// <summary>
		/// Set the current time of the system to the device.  After issuing this call, the device's internal clock (and
		/// anyday/time-based overlays and schedules) will match the host's at the time of the call.
		/// </summary>
		/// <returns>
		/// Result of issuing the command.
		/// </returns>
		public Result SetCurrentDateTimeToDevice(Device device, string userName, char[] password)
		{
			string serial = ServiceDeviceController.GetSerial(device);

			if (serial == null)
			{
				return new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage);
			}

			Garvevik.Types.Result result = new Garvevik.Types.Result(
				Garvevik.Types.ResultValue.FailDeviceNotFound,
				Garvevik.Types.ResultSource.WebService);

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (!String.IsNullOrEmpty(serviceURLToDevice))
			{
				using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
				{
					using (System.Security.SecureString
						securePassword = SecureStringHelper.ToSecureString(password))
					{
						// clear the caller's copy of the password - stored in cleartext in caller's memory
						Array.Clear(password, 0, password.Length);

						client.Credentials = new NetworkCredential(userName, securePassword);

						// Host local time, read just before the PUT. Any delay before the device
						// applies it is not compensated.
						TimeRequest timeRequest = new TimeRequest(new Garvevik.Types.SystemTime(DateTime.Now));

						try
						{
							Log.DebugFormat("[DevCallTrace] SN<{0}> PUT TimeRequest called.", serial);
							result = client.Put<Garvevik.Types.Result>(timeRequest);
							Log.DebugFormat("[DevCallTrace] SN<{0}> PUT TimeRequest returned.", serial);
						}
						catch (Exception ex)
						{
							result = ServiceDeviceController.HandleWebServiceException(ex, serial, "PUT TimeRequest");
						}
					}
				}
			}

			if (!result.IsSuccess)
			{
				Log.WarnFormat("[DevCall] PUT Time request to <{0}> failed: {1}.", serial, result);
			}

			return Mapper.Map<Result>(result);
		}

		/// <summary>
		/// Set the user-specified current time of the system to the device.  After issuing this call, the device's internal clock (and
		/// anyday/time-based overlays and schedules) will match the user's specified time at the time of the call.
		/// </summary>
		/// <param name="time">New device date and time.</param>
		/// <returns>
		/// Result of issuing the command.
		/// </returns>
		public Result SetUserDefinedDateTime(Device device, SystemTime time, string userName, char[] password)
		{
			string serial = ServiceDeviceController.GetSerial(device);

			if (serial == null)
			{
				return new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage);
			}

			// Checked before the device lookup, so a null time never reaches the device.
			if (time == null)
			{
				return new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					"time parameter is null.");
			}

			Garvevik.Types.Result result = new Garvevik.Types.Result(
				Garvevik.Types.ResultValue.FailDeviceNotFound,
				Garvevik.Types.ResultSource.WebService);

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (String.IsNullOrEmpty(serviceURLToDevice) == false)
			{
				using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
				{
					using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(password))
					{
						// clear the caller's copy of the password - stored in cleartext in caller's memory
						Array.Clear(password, 0, password.Length);

						client.Credentials = new NetworkCredential(userName, securePassword);

						Garvevik.Types.SystemTime mappedSystemTime = Mapper.Map<Garvevik.Types.SystemTime>(time);

						TimeRequest timeRequest = new TimeRequest(mappedSystemTime);

						try
						{
							Log.DebugFormat("[DevCallTrace] SN<{0}> PUT TimeRequest called.", serial);
							result = client.Put<Garvevik.Types.Result>(timeRequest);
							Log.DebugFormat("[DevCallTrace] SN<{0}> PUT TimeRequest returned.", serial);
						}
						catch (Exception ex)
						{
							result = ServiceDeviceController.HandleWebServiceException(ex, serial, "PUT TimeRequest");
						}
					}
				}
			}

			if (!result.IsSuccess)
			{
				Log.WarnFormat("[DevCall] PUT Time request to <{0}> failed: {1}.", serial, result);
			}

			return Mapper.Map<Result>(result);
		}

		/// <summary>
		/// Uploads a "failsafe" file to a given decoder.
		/// </summary>
		/// <param name="decoder">Decoder to which to download the failsafe file.</param>
		/// <param name="filePath">Path of local file to upload as a fail-safe mp4 file.</param>
		public ResultCollection UploadFailsafeFile(Decoder decoder, string filePath, string userName, char[] password)
		{
			Garvevik.Types.ResultCollection results = new Garvevik.Types.ResultCollection();

			string serial = ServiceDeviceController.GetSerial(decoder);

			if (serial == null)
			{
				results.Add(new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailInvalidArgument,
					Garvevik.Types.ResultSource.FileTransfer,
					ServiceDeviceController.NoSerialMessage));

				return Mapper.Map<ResultCollection>(results);
			}

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (String.IsNullOrEmpty(serviceURLToDevice))
			{
				results.Add(new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailDeviceNotFound,
					Garvevik.Types.ResultSource.FileTransfer));

				return Mapper.Map<ResultCollection>(results);
			}

			// A fresh response stands in until BeginFileUpload answers, so the session key check
			// below still has an object to read when that call throws.
			BeginFileUploadResponse beginUploadResponse = new BeginFileUploadResponse();

			using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
			{
				using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(password))
				{
					// clear the caller's copy of the password - stored in cleartext in caller's memory
					Array.Clear(password, 0, password.Length);

					client.Credentials = new NetworkCredential(userName, securePassword);

					// call BeginFileUpload: if there is no failure, a session key is present
					try
					{
						Log.DebugFormat("[DevCallTrace] SN<{0}> POST BeginFileUpload called.", serial);
						beginUploadResponse = client.Post<BeginFileUploadResponse>(new BeginFileUpload());
						Log.DebugFormat("[DevCallTrace] SN<{0}> POST BeginFileUpload returned.", serial);
						results.AddRange(beginUploadResponse.Results);
					}
					catch (Exception ex)
					{
						results.Add(
							ServiceDeviceController.HandleWebServiceException(ex, serial, "POST BeginFileUpload"));
					}

					// there was no failure reported in the BeginFileUpload response, so do the actual file upload now
					if (results.IsCompleteSuccess())
					{
						try
						{
							string serviceHostAddress = serviceURLToDevice.Replace("https://", string.Empty);

							// Failsafe file is located in a special subdirectory in the file system of the DIMS
							StringBuilder deviceFilePath = new StringBuilder();
							deviceFilePath.Append("ftp://").Append(serviceHostAddress).Append("/failsafe/").
								Append(Path.GetFileName(filePath));

							// Progress reaches OnFileTransferProgress during the transfer; the
							// outcome is only the returned flag.
							bool isSuccess = FtpCommunication.SendFile(
								filePath,
								deviceFilePath.ToString(),
								this.OnFileTransferProgress);

							Log.DebugFormat("[DevCallTrace] SN<{0}> Fail-safe file upload completed.", serial);

							if (isSuccess)
							{
								results.Add(new Garvevik.Types.Result(
									Garvevik.Types.ResultValue.Success,
									Garvevik.Types.ResultSource.FileTransfer));
							}
							else
							{
								results.Add(new Garvevik.Types.Result(
									Garvevik.Types.ResultValue.Fail,
									Garvevik.Types.ResultSource.FileTransfer));
							}
						}
						catch (Exception ex)
						{
							results.Add(ServiceDeviceController.HandleWebServiceException(
								ex,
								serial,
								"Fail-safe file upload"));
						}
					}

					// call EndFileUpload : to finish the transaction, this must be called whether or not the upload was successful
					// (well, the BeginUpload was already done, so the protocol dictates this should be closed)
					if (!String.IsNullOrEmpty(beginUploadResponse.SessionKey))
					{
						try
						{
							Log.DebugFormat("[DevCallTrace] SN<{0}> POST EndFileUpload called.", serial);
							EndFileUploadResponse endUploadResponse = client.Post<EndFileUploadResponse>(
								new EndFileUpload
								{
									SessionKey = beginUploadResponse.SessionKey,
								});
							Log.DebugFormat("[DevCallTrace] SN<{0}> POST EndFileUpload returned.", serial);

							results.AddRange(endUploadResponse.Results);
							// The device record is refreshed only when every result succeeded,
							// from the begin call through the transfer and end call.
							if (results.IsCompleteSuccess() && endUploadResponse.ContextData != null)
							{
								this.Supervisor.UpdateDevice(
									serial,
									DeviceDiscoveryState.Accessible,
									endUploadResponse.ContextData.ToContextData());
							}
						}
						catch (Exception ex)
						{
							results.Add(ServiceDeviceController.HandleWebServiceException(
								ex,
								serial,
								"POST EndFileUpload"));
						}
					}
				}
			}

			if (results.IsFailurePresent())
			{
				Log.WarnFormat("[DevCall] POST Upload fail safe command to <{0}> failed: {1}.", serial, results);
			}

			return Mapper.Map<ResultCollection>(results);
		}

		/// <summary>
		/// Deletes a "failsafe" file to a given decoder.
		/// </summary>
		public ResultCollection DeleteFailsafeFile(Decoder decoder, string fileName, string userName, char[] password)
		{
			Garvevik.Types.ResultCollection results = new Garvevik.Types.ResultCollection();

			string serial = GetSerial(decoder);

			if (serial == null)
			{
				results.Add(new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailInvalidArgument,
					Garvevik.Types.ResultSource.FileTransfer,
					ServiceDeviceController.NoSerialMessage));

				return Mapper.Map<ResultCollection>(results);
			}

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (String.IsNullOrEmpty(serviceURLToDevice))
			{
				results.Add(new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailDeviceNotFound,
					Garvevik.Types.ResultSource.FileTransfer));

				return Mapper.Map<ResultCollection>(results);
			}

			using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
			{
				using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(password))
				{
					// clear the caller's copy of the password - stored in cleartext in caller's memory
					Array.Clear(password, 0, password.Length);

					client.Credentials = new NetworkCredential(userName, securePassword);

					try
					{
						Log.DebugFormat("[DevCallTrace] SN<{0}> DELETE DeleteFile called.", serial);

						DeleteFileResponse delResponse = client.Delete<DeleteFileResponse>(
							new DeleteFile { FileName = fileName });

						Log.DebugFormat("[DevCallTrace] SN<{0}> DELETE DeleteFile returned.", serial);

						if (delResponse.Results != null)
						{
							results.AddRange(delResponse.Results);
						}

						if (results.IsCompleteSuccess() && delResponse.ContextData != null)
						{
							this.Supervisor.UpdateDevice(
								serial,
								DeviceDiscoveryState.Accessible,
								delResponse.ContextData.ToContextData());
						}
					}
					catch (Exception ex)
					{
						results.Add(ServiceDeviceController.HandleWebServiceException(ex, serial, "DELETE DeleteFile"));
					}
				}
			}

			if (results.IsFailurePresent())
			{
				Log.WarnFormat("[DevCall] DELETE DeleteFile command to <{0}> failed: {1}.", serial, results);
			}

			return Mapper.Map<ResultCollection>(results);
		}

		public ResultCollection DeleteAllFailsafeFiles(Decoder decoder, string userName, char[] password)
		{
			Garvevik.Types.ResultCollection results = new Garvevik.Types.ResultCollection();

			string serial = ServiceDeviceController.GetSerial(decoder);

			if (serial == null)
			{
				results.Add(new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailInvalidArgument,
					Garvevik.Types.ResultSource.FileTransfer,
					ServiceDeviceController.NoSerialMessage));

				return Mapper.Map<ResultCollection>(results);
			}

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (String.IsNullOrEmpty(serviceURLToDevice))
			{
				results.Add(new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailDeviceNotFound,
					Garvevik.Types.ResultSource.FileTransfer));

				return Mapper.Map<ResultCollection>(results);
			}

			using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
			{
				using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(password))
				{
					// clear the caller's copy of the password - stored in cleartext in caller's memory
					Array.Clear(password, 0, password.Length);

					client.Credentials = new NetworkCredential(userName, securePassword);

					try
					{
						Log.DebugFormat("[DevCallTrace] SN<{0}> DELETE DeleteFiles called.", serial);

						DeleteFilesResponse delResponse = client.Delete<DeleteFilesResponse>(new DeleteFiles());

						Log.DebugFormat("[DevCallTrace] SN<{0}> DELETE DeleteFiles completed.", serial);

						if (delResponse.Results != null)
						{
							results.AddRange(delResponse.Results);
						}

						if (results.IsCompleteSuccess() && delResponse.ContextData != null)
						{
							this.Supervisor.UpdateDevice(
								serial,
								DeviceDiscoveryState.Accessible,
								delResponse.ContextData.ToContextData());
						}
					}
					catch (Exception ex)
					{
						results.Add(
							ServiceDeviceController.HandleWebServiceException(ex, serial, "DELETE DeleteFiles"));
					}
				}
			}

			if (results.IsFailurePresent())
			{
				Log.WarnFormat("[DevCall] DELETE DeleteFiles command to <{0}> failed: {1}.", serial, results);
			}

			return Mapper.Map<ResultCollection>(results);
		}

		/// <summary>
		/// Get the role of the specified user or group.
		/// </summary>
		/// <param name="userName">
		/// Name of the user or group to query.
		/// </param>
		/// <param name="role">
		/// Variable to receive the queried role.  Only set if Result.IsSuccess property of the return value is true.
		/// </param>
		/// <returns>
		/// Result of issuing the query.  If the IsSuccess property is true, query succeeded.
		/// </returns>
		public Result GetUserRoleOnDevice(Device device, string userName, char[] password, out UserRole role)
		{
			// Stays Undefined on every failure path, so callers must check the result before reading
			// it.
			role = UserRole.Undefined;

			string serial = ServiceDeviceController.GetSerial(device);

			if (serial == null)
			{
				return new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage);
			}

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (String.IsNullOrEmpty(serviceURLToDevice))
			{
				return new Result(ResultValue.FailDeviceNotFound, ResultSource.ControlService);
			}

			using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
			{
				using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(password))
				{
					// clear the caller's copy of the password - stored in cleartext in caller's memory
					Array.Clear(password, 0, password.Length);

					client.Credentials = new NetworkCredential(userName, securePassword);

					try
					{
						Log.DebugFormat("[DevCallTrace] SN<{0}> GET UserRole called.", serial);

						GetUserRoleRequestResponse response = client.Get(new GetUserRoleRequest());

						Log.DebugFormat("[DevCallTrace] SN<{0}> GET UserRole completed.", serial);

						role = Mapper.Map<UserRole>(response.Role);
					}
					catch (WebServiceException ex)
					{
						// A 401 or 403 counts as a valid answer: the role is reported as Guest and
						// the method returns Success.
						if (((WebServiceException)ex).StatusCode == 401 || ((WebServiceException)ex).StatusCode == 403)
						{
							role = UserRole.Guest;
						}
						else
						{
							return Mapper.Map<Result>(
								ServiceDeviceController.HandleWebServiceException(ex, serial, "GET UserRole"));
						}
					}
					catch (Exception ex)
					{
						return Mapper.Map<Result>(
							ServiceDeviceController.HandleWebServiceException(ex, serial, "GET UserRole"));
					}
				}
			}

			return new Result(ResultValue.Success, ResultSource.ControlService);
		}

		/// <summary>
		/// Changes the access code for a device. Note that this method is called with the current user name and password.
		/// </summary>
		/// <param name="userName">
		/// Name of the user whose password is to be changed. NOTE: the application always calls this with the device's
		/// (static) device user name.
		/// </param>
		/// <param name="currentPassword">
		/// Current password for the device. NOTE: the application always calls this with the device's (static) original
		/// password!
		/// </param>
		/// <param name="newPassword">
		/// New password to set.
		/// </param>
		/// <returns>
		/// Result of issuing the command.
		/// </returns>
		public Result ChangeDevicePassword(Device device, string userName, char[] currentPassword, char[] newPassword)
		{
			string serial = ServiceDeviceController.GetSerial(device);

			if (serial == null)
			{
				return new Result(
					ResultValue.FailInvalidArgument,
					ResultSource.ControlService,
					ServiceDeviceController.NoSerialMessage);
			}

			Garvevik.Types.Result result = new Garvevik.Types.Result(
				Garvevik.Types.ResultValue.FailDeviceNotFound,
				Garvevik.Types.ResultSource.UpgradeProcessor);

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(serial);

			if (!String.IsNullOrEmpty(serviceURLToDevice))
			{
				using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
				{
					using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(currentPassword))
					{
						// clear the caller's copy of the password - stored in cleartext in caller's memory
						Array.Clear(currentPassword, 0, currentPassword.Length);

						// Only the current password authenticates the request; the new one travels
						// in the request body.
						client.Credentials = new NetworkCredential(userName, securePassword);

						Garvevik.WebServiceModel.SetUserAccessCodeRequest request =
							new Garvevik.WebServiceModel.SetUserAccessCodeRequest();
						request.Username = userName;
						// With a char array, String.Join picks the generic IEnumerable overload
						// and concatenates the characters, so {'a','b','c'} gives "abc".
						request.AccessCode = String.Join(String.Empty, newPassword);

						try
						{
							Log.DebugFormat("[DevCallTrace] SN<{0}> PATCH SetUserAccessCode called.", serial);
							result = client.Patch<Garvevik.Types.Result>(request);
							Log.DebugFormat("[DevCallTrace] SN<{0}> PATCH SetUserAccessCode returned.", serial);
						}
						catch (Exception ex)
						{
							result = ServiceDeviceController.HandleWebServiceException(
								ex,
								serial,
								"PATCH SetUserAccessCode");
						}
					}
				}
			}

			if (!result.IsSuccess)
			{
				Log.WarnFormat("[DevCall] PATCH SetUserAccessCode to <{0}> failed: {1}.", serial, result);
			}

			return Mapper.Map<Result>(result);
		}

		#endregion

		#region IDeviceController Data Members

		public ICollection<Device> DeviceList
		{
			get
			{
				// A new list on each read, built from the supervisor's current list.
				List<Device> knownDevices = new List<Device>();

				foreach (CompleteDeviceInfo devInfo in this.Supervisor.DeviceList)
				{
					knownDevices.Add(ServiceDeviceController.CreateCoreDevice(devInfo));
				}

				return knownDevices;
			}
		}

		public ReadOnlyCollection<VideoParameters> FixedVideoParametersCollection
		{
			get
			{
				List<VideoParameters> videoModes = new List<VideoParameters>();

				foreach (Garvevik.Types.VideoParameters mode in FixedVideoModeList.VideoModes)
				{
					videoModes.Add(Mapper.Map<VideoParameters>(mode));
				}

				// A new read-only copy on each read, so callers cannot alter the fixed mode list.
				return new ReadOnlyCollection<VideoParameters>(videoModes);
			}
		}

		#endregion

		#region Public, but "non-interface" events

		/// <summary>
		/// Subscribe to this event to receive DeviceListChangedEventArgs notifications when a device is either discovered
		/// or removed (aged). The EventArgs contain a Device and statistics Array parameter corresponding to the added or
		/// removed device.
		/// </summary>
		public event EventHandler<DeviceListChangedEventArgs> DeviceListChanged
		{
			add
			{
				// The same lock guards the purge and snapshot in OnDeviceListChanged.
				lock (this.deviceListChangedSyncLock)
				{
					this.DeviceListChangedInternal += value;
				}
			}

			remove
			{
				lock (this.deviceListChangedSyncLock)
				{
					this.DeviceListChangedInternal -= value;
				}
			}
		}

		public event EventHandler<ValtaNix.Core.DeviceChangedEventArgs> DeviceChanged
		{
			add
			{
				// The same lock guards the purge and snapshot in OnDeviceChanged.
				lock (this.deviceChangedSyncLock)
				{
					this.DeviceChangedInternal += value;
				}
			}

			remove
			{
				lock (this.deviceChangedSyncLock)
				{
					this.DeviceChangedInternal -= value;
				}
			}
		}

		public event EventHandler<IPAddressEventArgs> DeviceContactFailed
		{
			add
			{
				// The same lock guards the purge and snapshot in OnContactFailed.
				lock (this.deviceContactFailedSyncLock)
				{
					this.DeviceContactFailedInternal += value;
				}
			}

			remove
			{
				lock (this.deviceContactFailedSyncLock)
				{
					this.DeviceContactFailedInternal -= value;
				}
			}
		}

		/// <summary>
		/// The internal DeviceListChanged event is used internally by the service to signal device controllers that a
		/// device list changed. This event should only be raised by OnDeviceListChanged to ensure that exception
		/// handling and event removal is done correctly on failure.
		/// </summary>
		private event EventHandler<DeviceListChangedEventArgs> DeviceListChangedInternal
		{
			add
			{
				// Compare-and-swap loop. If another thread replaced the field between the read and
				// the exchange, CompareExchange returns that newer value and the loop retries with
				// it, so no concurrent add is lost.
				EventHandler<DeviceListChangedEventArgs> orig = this.deviceListChanged;
				EventHandler<DeviceListChangedEventArgs> curr;

				do
				{
					curr = orig;
					EventHandler<DeviceListChangedEventArgs> post = (EventHandler<DeviceListChangedEventArgs>)
						Delegate.Combine(curr, value);
					orig = Interlocked.CompareExchange(ref this.deviceListChanged, post, curr);
				}
				while (orig != curr);
			}

			remove
			{
				// Delegate.Remove drops the last occurrence of value. If value is not subscribed
				// the field comes back unchanged, which makes a repeated purge harmless. Removing
				// the only handler leaves the field null.
				EventHandler<DeviceListChangedEventArgs> orig = this.deviceListChanged;
				EventHandler<DeviceListChangedEventArgs> curr;

				do
				{
					curr = orig;
					EventHandler<DeviceListChangedEventArgs> post = (EventHandler<DeviceListChangedEventArgs>)
						Delegate.Remove(curr, value);
					orig = Interlocked.CompareExchange(ref this.deviceListChanged, post, curr);
				}
				while (orig != curr);
			}
		}

		private event EventHandler<ValtaNix.Core.DeviceChangedEventArgs> DeviceChangedInternal
		{
			add
			{
				EventHandler<ValtaNix.Core.DeviceChangedEventArgs> orig = this.deviceChanged;
				EventHandler<ValtaNix.Core.DeviceChangedEventArgs> curr;

				do
				{
					curr = orig;
					EventHandler<ValtaNix.Core.DeviceChangedEventArgs> post = (EventHandler<ValtaNix.Core.DeviceChangedEventArgs>)
						Delegate.Combine(curr, value);
					orig = Interlocked.CompareExchange(ref this.deviceChanged, post, curr);
				}
				while (orig != curr);
			}

			remove
			{
				EventHandler<ValtaNix.Core.DeviceChangedEventArgs> orig = this.deviceChanged;
				EventHandler<ValtaNix.Core.DeviceChangedEventArgs> curr;

				do
				{
					curr = orig;
					EventHandler<ValtaNix.Core.DeviceChangedEventArgs> post = (EventHandler<ValtaNix.Core.DeviceChangedEventArgs>)
						Delegate.Remove(curr, value);
					orig = Interlocked.CompareExchange(ref this.deviceChanged, post, curr);
				}
				while (orig != curr);
			}
		}

		private event EventHandler<IPAddressEventArgs> DeviceContactFailedInternal
		{
			add
			{
				EventHandler<IPAddressEventArgs> orig = this.deviceContactFailed;
				EventHandler<IPAddressEventArgs> curr;

				do
				{
					curr = orig;
					EventHandler<IPAddressEventArgs> post = (EventHandler<IPAddressEventArgs>)Delegate.Combine(curr,
						value);
					orig = Interlocked.CompareExchange(ref this.deviceContactFailed, post, curr);
				}
				while (orig != curr);
			}

			remove
			{
				EventHandler<IPAddressEventArgs> orig = this.deviceContactFailed;
				EventHandler<IPAddressEventArgs> curr;

				do
				{
					curr = orig;
					EventHandler<IPAddressEventArgs> post = (EventHandler<IPAddressEventArgs>)Delegate.Remove(curr,
						value);
					orig = Interlocked.CompareExchange(ref this.deviceContactFailed, post, curr);
				}
				while (orig != curr);
			}
		}

		#endregion

		#region Private Methods

		internal void OnDeviceListChanged(DeviceChangedEventArgs args)
		{
			// A device without a serial yet is named by its address in the log.
			string deviceIdentifier = String.IsNullOrEmpty(args.Device.SerialNumber) ?
				args.Device.Address.ToString() :
				"SN<" + args.Device.SerialNumber + ">";

			string changeDescription = args.BeingAdded ? "added" : "removed";
			ServiceDeviceController.Log.InfoFormat(
				"[Discovery] Signaling device list changed to user mode: {0} has been {1}",
				deviceIdentifier,
				changeDescription);

			Delegate[] invocationList = null;
			lock (this.deviceListChangedSyncLock)
			{
				// The purge and the snapshot happen under the same lock that the public add and
				// remove accessors take. A subscription change therefore never lands between
				// removing broken delegates and taking GetInvocationList.
				if (this.deviceListChanged != null)
				{
					// Remove any previous anomalies.
					foreach (EventHandler<DeviceListChangedEventArgs> del in this.deviceListChangedDelegatesToRemove)
					{
						this.DeviceListChangedInternal -= del;
					}

					this.deviceListChangedDelegatesToRemove.Clear();

					// The purge may have removed the last subscriber and left the field null;
					// GetInvocationList needs a non-null delegate.
					if (this.deviceListChanged != null)
					{
						invocationList = this.deviceListChanged.GetInvocationList();
					}
				}

				// An empty array lets the dispatch loop run zero times when nobody is subscribed.
				if (invocationList == null)
				{
					invocationList = new Delegate[0];
				}
			}

			foreach (Delegate del in invocationList)
			{
				// Create discovery device and stat objects outside synch lock
				Device coreDevice = ServiceDeviceController.CreateCoreDevice(args.Device);
				DeviceStatistics[] coreStats = ServiceDeviceController.CreateCoreStatistics(args.Statistics);
				DeviceListChange coreDelta = args.BeingAdded ? DeviceListChange.Added : DeviceListChange.Removed;

				var coreArgs = new DeviceListChangedEventArgs(coreDevice, coreStats, coreDelta);

				// In cases where the above copy of the remote delegate we obtained is broken, a RemotingException
				// will be thrown - when that happens, need to remove the delegate from the list, so in the next
				// call we will not have it in the local copy - see http://msdn.microsoft.com/en-us/library/w0x726c2(v=vs.80).aspx
				// NOTE: we are using a Task instead of calling the delegate synchronously, because we want to
				// avoid having a device's ServiceHost timeout on its Detect call due to having to call all
				// the client delegates synchronously in the middle of the Supervisor's list update and fire
				// event logic.
				Task.Factory.StartNew(() =>
					{
						try
						{
							EventHandler<DeviceListChangedEventArgs> evt =
								(EventHandler<DeviceListChangedEventArgs>)del;

							// Concurrent tasks that call the same delegate instance are serialized
							// by this lock. The order in which tasks run is not guaranteed, so
							// subscribers may see events out of order.
							lock (del)
							{
								evt.Invoke(this, coreArgs);
							}
						}
						catch (RemotingException ex)
						{
							ServiceDeviceController.Log.Error(
								"[Discovery] Exception thrown while calling remote delegate to signal device " +
								deviceIdentifier +
								" has been " +
								changeDescription,
								ex);

							// In a remoting exception, lets get rid of the delegate - it broke anyway!
							lock (this.deviceListChangedSyncLock)
							{
								this.deviceListChangedDelegatesToRemove.Add(del);
							}
						}
					});
			}
		}

		internal void OnDeviceChanged(DeviceChangedEventArgs args)
		{
			string deviceIdentifier = String.IsNullOrEmpty(args.Device.SerialNumber) ?
				args.Device.Address.ToString() :
				"SN<" + args.Device.SerialNumber + ">";

			ServiceDeviceController.Log.Info(
				"[Discovery] Signaling device changed event: " + deviceIdentifier + " changed " + args.Changes);

			Delegate[] invocationList = null;
			lock (this.deviceChangedSyncLock)
			{
				if (this.deviceChanged != null)
				{
					// Remove any previous anomalies.
					foreach (EventHandler<ValtaNix.Core.DeviceChangedEventArgs> del in this.deviceChangedDelegatesToRemove)
					{
						this.DeviceChangedInternal -= del;
					}

					this.deviceChangedDelegatesToRemove.Clear();

					if (this.deviceChanged != null)
					{
						invocationList = this.deviceChanged.GetInvocationList();
					}
				}

				if (invocationList == null)
				{
					invocationList = new Delegate[0];
				}
			}

			// Create common objects outside lock
			ValtaNix.Core.DeviceChanges coreChanges = Mapper.Map<ValtaNix.Core.DeviceChanges>(args.Changes);
			ValtaNix.Core.FileUpload coreFileUpload = Mapper.Map<ValtaNix.Core.FileUpload>(args.FileUpload);

			foreach (Delegate del in invocationList)
			{
				// Create local variables so that they can be captured in the anonymous delegate correctly
				Device coreDevice = ServiceDeviceController.CreateCoreDevice(args.Device);
				DeviceStatistics[] coreStats = ServiceDeviceController.CreateCoreStatistics(args.Statistics);
				SystemTime coreTime = null;

				if (args.DeviceTime != null)
				{
					coreTime = Mapper.Map<SystemTime>(args.DeviceTime);
					// Repeating the OR for each subscriber gives the same value each time. The
					// flag is added whenever the supervisor supplied a device time, so
					// UploadProgress plus a time gives UploadProgress | DeviceTime.
					coreChanges = coreChanges | ValtaNix.Core.DeviceChanges.DeviceTime;
				}

				var coreArgs = new ValtaNix.Core.DeviceChangedEventArgs(coreDevice, coreStats, coreChanges, coreFileUpload,
					coreTime);

				// In cases where the above copy of the remote delegate we obtained is broken, a RemotingException
				// will be thrown - when that happens, need to remove the delegate from the list, so in the next
				// call we will not have it in the local copy - see http://msdn.microsoft.com/en-us/library/w0x726c2(v=vs.80).aspx
				// NOTE: we are using a Task instead of calling the delegate synchronously, because we want to
				// avoid having a device's ServiceHost timeout on its Detect call due to having to call all
				// the client delegates synchronously in the middle of the Supervisor's list update and fire
				// event logic.
				Task.Factory.StartNew(() =>
					{
						EventHandler<ValtaNix.Core.DeviceChangedEventArgs> evt = null;

						try
						{
							evt = (EventHandler<ValtaNix.Core.DeviceChangedEventArgs>)del;

							lock (del)
							{
								evt.Invoke(this, coreArgs);
							}
						}
						catch (Exception ex)
						{
							ServiceDeviceController.Log.Error(
								String.Format(
									CultureInfo.InvariantCulture,
										"[Discovery] Exception thrown while calling remote delegate to signal device {0} ({1}) changes: {2}",
										deviceIdentifier,
										args.Device.DiscoveryState,
										args.Changes),
								ex);

							// In a remoting exception, lets get rid of the delegate - it broke anyway!
							lock (this.deviceChangedSyncLock)
							{
								this.deviceChangedDelegatesToRemove.Add(evt);
							}
						}
					});
			}
		}

		/// <summary>
		/// Maps a failed device call to a result. The checks run in order: SerializationException,
		/// then WebException, then ServiceStack's WebServiceException. Anything else gives a plain
		/// Fail. Every result carries the UpgradeProcessor source, whichever operation failed.
		/// </summary>
		private static Garvevik.Types.Result HandleWebServiceException(
			Exception ex,
			string serialNumber,
			string httpRequestDescription)
		{
			Log.Warn("Device call to SN<" + serialNumber + "> threw an exception: ", ex);

			// By default, all WebService calls are failed with a general failure..
			Garvevik.Types.Result deviceCallResult = new Garvevik.Types.Result(
				Garvevik.Types.ResultValue.Fail,
				Garvevik.Types.ResultSource.UpgradeProcessor);

			WebException webEx = ex as WebException;
			WebServiceException dldWebEx = ex as WebServiceException;

			// Check for serialization fails
			if (ex is SerializationException)
			{
				deviceCallResult = new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailProtobufSerialization,
					Garvevik.Types.ResultSource.UpgradeProcessor,
					ex.ToString());
			}
			else if (webEx != null)
			{
				deviceCallResult = new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailWebService,
					Garvevik.Types.ResultSource.UpgradeProcessor,
					ex.ToString());

				// Try to understand what's wrong with the hosts web server (at least see if it's DNS!)
				string details = GetWebExceptionDetails(webEx);
				Log.WarnFormat(
					"[DevCall] HandleWebServiceException: WebService call to SN<{0}> for {1} failed: {2}.",
					serialNumber,
					httpRequestDescription,
					details);
				HttpWebResponse webResp = webEx.Response as HttpWebResponse;
				switch (webEx.Status)
				{
					// Unreachable hosts keep the FailWebService result set above, with the
					// exception text.
					case WebExceptionStatus.NameResolutionFailure:	// The name resolver service could not resolve the host name
					case WebExceptionStatus.ConnectFailure: // Connecting to the remote host failed
						break;
					case WebExceptionStatus.ProtocolError:	// The response received from the server was complete but indicated a protocol-level error
						deviceCallResult = new Garvevik.Types.Result(
							Garvevik.Types.ResultValue.FailHttpResponse,
							Garvevik.Types.ResultSource.UpgradeProcessor,
							ex.ToString());
						if (webResp != null)
						{
							HttpStatusCode stat = webResp.StatusCode;
							switch (stat)
							{
								case HttpStatusCode.Unauthorized:	// HTTP 401 error from error response means insufficient credentials provided for command!
									// Replacing the result drops the exception text that
									// FailHttpResponse carried.
									deviceCallResult = new Garvevik.Types.Result(
										Garvevik.Types.ResultValue.FailBadCredentials,
										Garvevik.Types.ResultSource.UpgradeProcessor);
									break;
								default:
									break;
							}
						}

						break;
					case WebExceptionStatus.Timeout:	// No response was received during the time-out period for a request
						deviceCallResult = new Garvevik.Types.Result(
							Garvevik.Types.ResultValue.FailSendTimeout,
							Garvevik.Types.ResultSource.UpgradeProcessor);
						break;
					default:
						break;
				}
			}
			else if (dldWebEx != null)
			{
				int status = dldWebEx.StatusCode;
				// Only 401 becomes FailBadCredentials. A 403 or any other status stays a plain
				// Fail without exception text.
				if (status == 401)
				{
					deviceCallResult = new Garvevik.Types.Result(
						Garvevik.Types.ResultValue.FailBadCredentials,
						Garvevik.Types.ResultSource.UpgradeProcessor);
				}

				Log.WarnFormat(
					"[DevCall] HandleWebServiceException: WebService call to SN<{0}> for {1} failed: {2}.",
					serialNumber,
					httpRequestDescription,
					dldWebEx.StatusDescription);
			}

			return deviceCallResult;
		}

		/// <summary>
		/// Gives, for example, "ProtocolError (7) : Unauthorized (401)" when an HTTP response
		/// exists, and "ConnectFailure (2)" when none does.
		/// </summary>
		private static string GetWebExceptionDetails(WebException webEx)
		{
			HttpWebResponse webResponse = webEx.Response as HttpWebResponse;
			if (webResponse != null)
				return String.Format(
					CultureInfo.InvariantCulture,
					"{0} ({1}) : {2} ({3})",
					webEx.Status,
					(int)webEx.Status,
					webResponse.StatusCode,
					(int)webResponse.StatusCode);
			else
				return String.Format(
					CultureInfo.InvariantCulture,
					"{0} ({1})",
					webEx.Status,
					(int)webEx.Status);
		}

		/// <summary>
		/// Returns null, after logging which link is missing, for a null device, a null DeviceInfo,
		/// or a null or empty serial. Every public caller turns null into FailInvalidArgument
		/// without contacting the device.
		/// </summary>
		private static string GetSerial(ValtaNix.Core.Device device)
		{
			string serialNumber = null;

			if (device == null)
			{
				ServiceDeviceController.Log.Error("GetSerial: argument's device is null.");
			}
			else if (device.DeviceInfo == null)
			{
				ServiceDeviceController.Log.Error("GetSerial: argument's device info is null.");
			}
			else if (string.IsNullOrEmpty(device.DeviceInfo.SerialNumber))
			{
				ServiceDeviceController.Log.Error(
					"GetSerial: argument's device serial is null or empty.");
			}
			else
			{
				serialNumber = device.DeviceInfo.SerialNumber;
			}

			return serialNumber;
		}

		/// <summary>
		/// Returns null for a type that is neither decoder nor encoder, and DeviceList adds such
		/// null entries as they are.
		/// </summary>
		private static Device CreateCoreDevice(CompleteDeviceInfo devInfo)
		{
			Device device;

			if (devInfo.DeviceType == Garvevik.Types.DeviceType.Decoder)
			{
				ValtaNix.Core.Decoder dec = new ValtaNix.Core.Decoder();
				device = dec;

				// This check is used to log mismatches of Encoder whent he device is a Decoder (see: ValtaNix/stream/issues/133).
				bool isDecoderEncoderMismatch = (devInfo.Info != null) && (devInfo.Info is Garvevik.Types.EncoderInfoData);
				if (isDecoderEncoderMismatch)
				{
					ServiceDeviceController.Log.WarnFormat(
						"Device {0} is reported as a decoder but holds encoder data - PARfile mismatch!",
						devInfo.Info.SerialNumber);
				}

				// Info and settings are mapped only when General data exists and Info is not of
				// the other device type. Otherwise the device gets a fresh info object holding
				// just the serial, and its settings stay unset.
				if (devInfo.General != null && !isDecoderEncoderMismatch)
				{
					dec.DecoderInfo = Mapper.Map<DecoderInfoData>(devInfo.Info);
					dec.DecoderSettings = Mapper.Map<DecoderSettingsData>(devInfo.Settings);
				}
				else
				{
					device.DeviceInfo = new DecoderInfoData();
					device.DeviceInfo.SerialNumber = devInfo.SerialNumber;
				}
			}
			else if (devInfo.DeviceType == Garvevik.Types.DeviceType.Encoder)
			{
				Encoder enc = new ValtaNix.Core.Encoder();
				device = enc;

				// This check is used to log mismatches of Decoder when the device is an Encoder (see: ValtaNix/stream/issues/133).
				bool isEncoderDecoderMismatch = (devInfo.Info != null) && (devInfo.Info is Garvevik.Types.DecoderInfoData);
				if (isEncoderDecoderMismatch)
				{
					ServiceDeviceController.Log.WarnFormat(
						"Device {0} is reported as an encoder but holds decoder data - PARfile mismatch!",
						devInfo.Info.SerialNumber);
				}

				if (devInfo.General != null && !isEncoderDecoderMismatch)
				{
					enc.EncoderInfo = Mapper.Map<EncoderInfoData>(devInfo.Info);
					enc.EncoderSettings = Mapper.Map<EncoderSettingsData>(devInfo.Settings);
				}
				else
				{
					device.DeviceInfo = new EncoderInfoData();
					device.DeviceInfo.SerialNumber = devInfo.SerialNumber;
				}
			}
			else
			{
				ServiceDeviceController.Log.Error(
					"CreateCoreDevice passed a CompleteDeviceInfo of unknown device type: " + devInfo.DeviceType);
				return null;
			}

			// Set on every path that returns a device.
			device.Accessibility = Mapper.Map<DeviceAccessibility>(devInfo.DiscoveryState);
			device.Address = devInfo.Address;

			return device;
		}

		/// <summary>
		/// Never returns null: null or empty input gives an empty array. The first element decides
		/// the target type and the whole array is mapped as that type. A mapping exception is
		/// written to the console, not the log, and the empty array is returned.
		/// </summary>
		private static DeviceStatistics[] CreateCoreStatistics(Garvevik.Types.DeviceStatistics[] statistics)
		{
			DeviceStatistics[] coreStats = new DeviceStatistics[0];

			if (statistics != null && statistics.Length > 0)
			{
				Garvevik.Types.DeviceStatistics calls = statistics[0];

				try
				{
					if (calls is Garvevik.Types.DecoderStatistics)
					{
						ValtaNix.Core.DecoderStatistics[] mappedStat =
							Mapper.Map<ValtaNix.Core.DecoderStatistics[]>(statistics);
						coreStats = mappedStat;
					}
					else if (calls is Garvevik.Types.EncoderStatistics)
					{
						ValtaNix.Core.EncoderStatistics[] mappedStat =
							Mapper.Map<ValtaNix.Core.EncoderStatistics[]>(statistics);
						coreStats = mappedStat;
					}
					else
					{
						ServiceDeviceController.Log.Error(
							"CreateCoreStatistics passed unknown statistics type: " + calls.GetType());
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
				}
			}

			return coreStats;
		}

		/// <summary>
		/// Uses the same snapshot, purge and task dispatch as the other events. Each subscriber
		/// gets its own IPAddressEventArgs.
		/// </summary>
		internal void OnContactFailed(IPAddress address)
		{
			Delegate[] invocationList = null;
			lock (this.deviceContactFailedSyncLock)
			{
				if (this.deviceContactFailed != null)
				{
					// Remove any previous anomalies.
					foreach (EventHandler<IPAddressEventArgs> del in this.deviceContactFailedDelegatesToRemove)
					{
						this.DeviceContactFailedInternal -= del;
					}

					this.deviceContactFailedDelegatesToRemove.Clear();

					if (this.deviceContactFailed != null)
					{
						invocationList = this.deviceContactFailed.GetInvocationList();
					}
				}

				if (invocationList == null)
				{
					invocationList = new Delegate[0];
				}
			}

			foreach (Delegate del in invocationList)
			{
				// In cases where the above copy of the remote delegate we obtained is broken, a RemotingException
				// will be thrown - when that happens, need to remove the delegate from the list, so in the next call
				// we will not have it in the local copy - see http://msdn.microsoft.com/en-us/library/w0x726c2(v=vs.80).aspx
				// NOTE: we are using a Task instead of calling the delegate synchronously, because we want to
				// avoid having a device's ServiceHost timeout on its Detect call due to having to call all
				// the client delegates synchronously in the middle of the Supervisor's list update and fire
				// event logic.
				IPAddressEventArgs args = new IPAddressEventArgs(address);
				Task.Factory.StartNew(() =>
					{
						EventHandler<IPAddressEventArgs> evt = null;

						try
						{
							evt = (EventHandler<IPAddressEventArgs>)del;

							lock (del)
							{
								evt.Invoke(this, args);
							}
						}
						catch (RemotingException ex)
						{
							ServiceDeviceController.Log.Error(
								"[Discovery] Exception thrown while calling remote delegate to signal contact failed for address " +
								address.ToString(),
								ex);

							// In a remoting exception, lets get rid of the delegate - it broke anyway!
							lock (this.deviceContactFailedSyncLock)
							{
								// Removal is deferred. The delegate is only recorded here, and the
								// next OnContactFailed purges it before taking its snapshot.
								this.deviceContactFailedDelegatesToRemove.Add(evt);
							}
						}
					});
			}
		}

		private Garvevik.Types.ResultCollection ApplyToDevice(
			string deviceSerial,
			Garvevik.Types.DeviceSettingsData settings,
			Garvevik.Types.DeviceSettingsExtraData extraData,
			string userName,
			char[] password)
		{
			// Starts as FailDeviceNotFound so that an unknown serial returns that result without
			// any request.
			Garvevik.Types.ResultCollection results = new Garvevik.Types.ResultCollection(
				new Garvevik.Types.Result(
					Garvevik.Types.ResultValue.FailDeviceNotFound,
					Garvevik.Types.ResultSource.UpgradeProcessor));

			string serviceURLToDevice = this.Supervisor.GetUriFromSerial(deviceSerial);

			if (!String.IsNullOrEmpty(serviceURLToDevice))
			{
				using (ProtoBufServiceClient client = new ProtoBufServiceClient(serviceURLToDevice))
				{
					// The SecureString copy is taken before the caller's array is zeroed, so the
					// credential still holds the password.
					using (System.Security.SecureString securePassword = SecureStringHelper.ToSecureString(password))
					{
						// clear the caller's copy of the password - stored in cleartext in caller's memory
						Array.Clear(password, 0, password.Length);

						client.Credentials = new NetworkCredential(userName, securePassword);

						try
						{
							SetSettingsRequest request = new SetSettingsRequest();

							request.DeviceSettings = settings;
							request.ExtraData = extraData;
							Log.DebugFormat("[DevCallTrace] SN<{0}> PUT Settings called.", deviceSerial);
							SetSettingsRequestResponse response = client.Put<SetSettingsRequestResponse>(request);
							results = response.Results;
							Log.DebugFormat("[DevCallTrace] SN<{0}> PUT Settings returned.", deviceSerial);

							// Unlike the file operations, the record is refreshed when any result
							// succeeded, even if others failed. ContextData is passed as returned,
							// without ToContextData.
							if (results.IsSuccessPresent() && response.ContextData != null)
							{
								this.Supervisor.UpdateDevice(
									deviceSerial,
									DeviceDiscoveryState.Accessible,
									response.ContextData);
							}
						}
						catch (Exception ex)
						{
							// An exception replaces the whole collection, including any results
							// the response had already supplied.
							results = new Garvevik.Types.ResultCollection(
								HandleWebServiceException(ex, deviceSerial, "PUT Settings"));
						}
					}
				}
			}

			if (results.IsFailurePresent())
			{
				Log.WarnFormat("[DevCall] PUT Settings to <{0}> failed: {1}.", deviceSerial, results);
			}

			return results;
		}

		/// <summary>
		/// Callback of progress in FTP transaction. Gets called synchronously from FtpCommnication::TransferDataStream which is executed asynchronously by FTP tasks.
		/// </summary>
		private void OnFileTransferProgress(FileTransferProgress progress)
		{
			// Called on the FTP task threads. Queuing here means the transfer never waits on the
			// device lookup or on remote event dispatch; the consumer thread does both.
			this.fileUploadUpdates.Add(progress); // Fire-and-forget
		}

		private void FileUploadUpdateProcessor()
		{
			// Runs on the thread started by the constructor and handles updates in the order they
			// were queued. The loop ends only after CompleteAdding, which this thread calls itself
			// when it sees the exit element. Because the queue is first-in first-out, every update
			// queued before that element is still handled.
			foreach (FileTransferProgress progress in this.fileUploadUpdates.GetConsumingEnumerable())
			{
				if (progress != null)
				{
					if (progress.HostAddress != ServiceDeviceController.ExitUploadUpdateLoopID)
					{
						CompleteDeviceInfo devInfo = null;

						// Find device with same IP address as whom signaled the event (avoid problem of before-after SN number)
						foreach (CompleteDeviceInfo d in this.Supervisor.DeviceList)
						{
							if ((d.DiscoveryState == DeviceDiscoveryState.Accessible) &&
								(d.Address.ToString() == progress.HostAddress))
							{
								devInfo = d;
								break;
							}
						}

						if (devInfo != null)
						{
							FileUpload update = new FileUpload(progress.Transferred, progress.TotalSize);

							DeviceChangedEventArgs args = new DeviceChangedEventArgs(
								devInfo.SerialNumber,
								devInfo,
								null,
								DeviceChanges.UploadProgress,
								false,
								update,
								null);
							this.OnDeviceChanged(args);
						}
					}
					else
					{
						this.fileUploadUpdates.CompleteAdding();
					}
				}
			}
		}

		#endregion

		private static readonly ILog Log = LogManager.GetLogger(typeof(ServiceDeviceController));

		private const string NoSerialMessage = "passed-in device has no serial number";
		/// <summary>
		/// HostAddress value of the exit element. FileUploadUpdateProcessor stops on it and does
		/// not look it up as a device address.
		/// </summary>
		private const string ExitUploadUpdateLoopID = "ExitUpdateLoop";

		private Thread fileTransferUpdateLoopThread = null;

		private EventHandler<DeviceListChangedEventArgs> deviceListChanged;
		private EventHandler<ValtaNix.Core.DeviceChangedEventArgs> deviceChanged;
		private EventHandler<IPAddressEventArgs> deviceContactFailed;

		private object deviceListChangedSyncLock = new object();
		/// <summary>
		/// Delegates whose call failed. Notification tasks fill it and the next raise drains it,
		/// always under deviceListChangedSyncLock.
		/// </summary>
		private List<Delegate> deviceListChangedDelegatesToRemove = new List<Delegate>();
		private object deviceChangedSyncLock = new object();
		/// <summary>
		/// Unbounded, so Add never blocks the FTP callback. It throws only once CompleteAdding has
		/// been called.
		/// </summary>
		private BlockingCollection<FileTransferProgress> fileUploadUpdates =
			new BlockingCollection<FileTransferProgress>();
		private List<Delegate> deviceChangedDelegatesToRemove = new List<Delegate>();
		private object deviceContactFailedSyncLock = new object();
		private List<Delegate> deviceContactFailedDelegatesToRemove = new List<Delegate>();
	}
}
