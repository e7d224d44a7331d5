using System;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using log4net;
using Garvevik.Types;
using Garvevik.WebServiceModel;
using Matrox.Utilities;
using ServiceStack.Common.Web;
using ServiceStack.ServiceClient.Web;
using ServiceStack.ServiceInterface.ServiceModel;
using ServiceStack.Plugins.ProtoBuf;

namespace ValtaNix.Service
{
    /// <summary>
    /// This class monitors device context changes over time.
    /// It regularly polls a given device for its ContextData, compares its marks with what it knows,
    /// then notifies of updated context deemed different from already known.
    /// 
    /// Calls to the device are sent asynchronously, so polling is not really regular, but rather is a pause 
    /// between 2 queries.
    /// </summary>
    internal class DeviceContextMonitor : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeviceContextMonitor));

        private const int PollTimerInterval = 2000; // in ms.

        // Description is:
        // - Serial number if known
        // - Device's IP address
        private string serial;
        class ContactInfo
        {
            public ContactInfo(IPAddress address)
            {
                Address = address;
                if (address != null)
                {
                    // Location is decided once per address; a later address change builds a new
                    // ContactInfo instead of updating this one.
                    Location = address.IsInSameSubnet(IPAddressHelper.LocalIP) ?
                        DeviceLocation.WithinSameSubnet : DeviceLocation.InDifferentSubnet;
                    Uri = "https://" + address.ToString();
                }
                else
                {
                    Location = DeviceLocation.Unknown;
                    // With no address the Uri is empty, and requests go to an empty base Uri.
                    Uri = string.Empty;
                }
            }
            public IPAddress Address { get; private set;  }
            public DeviceLocation Location { get; private set; }
            public string Uri { get; private set; }
        }
        ContactInfo contactInfo;
        ContactInfo nextContactInfo; // workspace for updating address


        // Stuff used by monitoring itself.
        private object syncLock = new object();
        private ProtoBufServiceClient httpClient; // used in async mode. 
        private bool abortWhenCallCompletes = false;// flag set when user stops monitoring.
        private Timer pollTimer;

        private bool resetAllMarks = false;// Flag set when user requires a Reset (get all context next time).

        // Last known bootmark and context marks from the device.
        private long lastKnownBootMark = 0;
        private long lastKnownGeneralMark = 0;
        private long lastKnownInfoMark = 0; 
        private long lastKnownSettingsMark = 0; 
        private long lastKnownStatisticsMark = 0; 


        /// <summary>
        /// Starts monitoring this device's context.
        /// </summary>
        /// <param name="serialNumber">Device's serial number, if known</param>
        /// <param name="address">Device's IP address</param>
        public DeviceContextMonitor(string serialNumber, IPAddress address)
        {
            serial = serialNumber;
            contactInfo = new ContactInfo(address);
            // The timer is created stopped; only the completion handlers arm it, so at most one
            // request is outstanding at a time.
            pollTimer = new Timer(OnPollTimerElapsed);

            // Just assign it a value, but don't start it (see below).
            pollTimer.Change(Timeout.Infinite, Timeout.Infinite);

            string deviceDescriptor = GetDeviceDescriptor();

            Log.InfoFormat("[Monitor] Sending GET(Context) Request for {0} at {1}",
                deviceDescriptor, address);

            // Make request, but you know that it could fail, and then the loop would be broken.
            // I'm trying to avoid this.
            httpClient = new ProtoBufServiceClient(contactInfo.Uri);// This object can be reused for synchronous and asynchronous requests.
            // The first request sends default marks, so the device replies with its complete
            // context.
            httpClient.GetAsync<ContextRequestResponse>(new ContextRequest(),
                OnAsyncGetSuccess, OnAsyncGetError);

            // Note as it's not sure this loop will still be valid by the time it executes, the timer is not started here.
            // It could have been if a status always responded. Now it's started in GetRequest callback methods.
        }



        /// <summary>
        /// Origin of event depends from where monitor is started:
        /// - if WinService, ContextRetrieved can be raised by its thread in background.
        /// - if used for interactive work, the event is raised in caller thread.
        /// In both cases, users need to marshall result to a specific thread if required.
        /// </summary>
        public static event EventHandler<ContextRetrievalEventArgs> ContextRetrieved;

        /// <summary>
        /// Raised, like ContextRetrieved, each time a GET(Context) request fails.
        /// </summary>
        public static event EventHandler<EventArgs> ContactFailed;


        /// <summary>
        /// Get location of this target from calculated value.
        /// </summary>
        public DeviceLocation Location
        {
            get
            {
                lock (syncLock)
                    return contactInfo.Location;
            }
        }


        /// <summary>
        /// Gets this target's serial number as known by monitor
        /// </summary>
        public string SerialNumber
        {
            get
            {
                lock (syncLock)
                    return serial; 
            }
        }


        /// <summary>
        /// get and set the current IP address.
        /// Note setting it is like changing a target, as marks will be reset.
        /// </summary>
        public IPAddress Address
        {
            get
            {
                lock (syncLock)
                    return contactInfo.Address;
            }
            set
            {
                lock (syncLock)
                {
                    // Only a different address is queued; it replaces any earlier pending one and
                    // takes effect at the next timer tick.
                    if (!Equals(contactInfo.Address, value))
                    {
                        nextContactInfo = new ContactInfo(value);
                    }
                }
            }
        }


        /// <summary>
        /// Get Uri used internally to contact the target.
        /// </summary>
        public string Uri
        {
            get        
            {
                lock(syncLock)
                    return contactInfo.Uri;
            }        
        }



        public void Dispose()
        {
            // Only the managed path exists; there is no finalizer, so monitoring stops only when
            // Dispose is called.
            Dispose(true);
        }

        /// <summary>
        /// call this if you want to reset all marks, so next monitored
        /// context changed event will contain the complete context again.
        /// </summary>
        public void ResetMarks()
        {
            lock (syncLock)
                resetAllMarks = true;
        }

        private void OnAsyncGetSuccess(ContextRequestResponse response)
        {
            lock (syncLock)
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }

                // Returning here skips the timer restart, which is what ends the poll loop once
                // Dispose has run.
                if (abortWhenCallCompletes)
                {
                    Log.DebugFormat("[Monitor] Completing device context monitoring stop for {0} in WS call response success handler",
                        GetDeviceDescriptor());
                    return;
                }
            }

            var deviceDescriptor = GetDeviceDescriptor();

            // Check coherency between response's context and the given object.
            if ((response.Result != null) && (response.Result.IsSuccess == false))
            {
                Log.WarnFormat("[Monitor] OnAsyncGetSuccess: GET(Context) of {0} is a success but its Result is NOT success: {1} - response can't be processed!",
                    deviceDescriptor, response.Result);
            }
            else if (response.ContextData == null)
            {
                Log.WarnFormat("[Monitor] OnAsyncGetSuccess: GET(Context) response from {0} has no context data - device response can't be processed!",
                    deviceDescriptor);
            }
            else
            {
                Log.InfoFormat("[Monitor] OnAsyncGetSuccess: response from {0} received.", deviceDescriptor);

                // Keep track of device serial number from a valid response.
                lock (syncLock)
                {
                    // The serial is filled from the device once and never overwritten, so a serial
                    // passed to the constructor wins over the reported one.
                    if (string.IsNullOrEmpty(serial))
                    {
                        serial = response.ContextData.Info.SerialNumber;
                    }
                }

                // Raise event before timer is restarted, as it can interfere in the viewmodel if user decides to change target.
                // Copying event to a local var helps avoid request to not set to null between the check and the invokation (although message will be likely logged).
                EventHandler<ContextRetrievalEventArgs> contextRetrieved = ContextRetrieved;
                if (contextRetrieved != null)
                {
                    var e = new ContextRetrievalEventArgs(response.ContextData);
                    contextRetrieved(this, e);

                    // Marks advance only for accepted contexts, so a rejected reply is asked for
                    // again from the same marks on the next poll.
                    if (e.RetrievalAccepted) // clients may reject the context they provide (i.e. they don't like the query params used by this monitor)
                    {
                        // Now process context marks.
                        var generalData = response.ContextData.General;
                        // Without General data the marks stay unchanged, and the next request
                        // repeats the same marks.
                        if (generalData != null)
                        {
                            lock (syncLock)
                            {
                                // A higher boot mark means a new boot session, so every mark is
                                // replaced, even by smaller values; e.g. known boot 3 with general
                                // 900, reply boot 4 with general 12, and general becomes 12.
                                if (lastKnownBootMark < generalData.BootMark) // device has rebooted or first get in session; boot mark was reset.
                                {
                                    lastKnownBootMark = generalData.BootMark;
                                    lastKnownGeneralMark = generalData.GeneralMark;
                                    lastKnownInfoMark = generalData.InfoMark;
                                    lastKnownSettingsMark = generalData.SettingsMark;
                                    lastKnownStatisticsMark = generalData.StatisticsMark;
                                }
                                else if (lastKnownBootMark == generalData.BootMark) // device in the same boot session.
                                {
                                    lastKnownGeneralMark = Math.Max(lastKnownGeneralMark, generalData.GeneralMark);
                                    lastKnownInfoMark = Math.Max(lastKnownInfoMark, generalData.InfoMark);
                                    lastKnownSettingsMark = Math.Max(lastKnownSettingsMark, generalData.SettingsMark);
                                    lastKnownStatisticsMark = Math.Max(lastKnownStatisticsMark, generalData.StatisticsMark);
                                }
                            }
                        }
                        else
                        {
                            Log.WarnFormat("[Monitor] OnAsyncGetSuccess: response from {0} has context data but no General data!",
                                deviceDescriptor);
                        }
                    }
                }
            }

            // Whatever happens from above, after processing the response we
            // must start polling timer again to wait for next poll.
            lock (syncLock)
            {
                if (pollTimer != null)
                {
                    pollTimer.Change(PollTimerInterval, Timeout.Infinite);
                }
            }
        }


        /// <summary>
        /// This method only handles logging and restarting the timer.
        /// 
        /// </summary>
        private void OnAsyncGetError(ContextRequestResponse response, Exception ex)
        {
            lock (syncLock)
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }

                if (abortWhenCallCompletes)
                {
                    Log.DebugFormat("[Monitor] Completing device context monitoring stop for {0} in WS call response error handler",
                        GetDeviceDescriptor());
                    return;
                }
            }



            // Log result and exceptions thrown.
            //
            string deviceDescriptor = GetDeviceDescriptor();
            if (ex != null)
            {
                var webException = ex as WebException;
                var webServiceException = ex as WebServiceException;
                var serializationException = ex as SerializationException;

                // WebServiceException is tested before WebException, so an HTTP error status is
                // logged with its code rather than as a transport failure.
                if (webServiceException != null)
                {
                    Log.WarnFormat("[Monitor] OnAsyncGetError: {0} returned HTTP {1}: {2}",
                        deviceDescriptor, webServiceException.StatusCode, webServiceException.Message);
                }
                else if (webException != null)
                {
                    var webExceptionDesc = WebUtil.GetWebExceptionDetails(webException);
                    Log.WarnFormat("[Monitor] OnAsyncGetError: {0} returned {1}", deviceDescriptor, webExceptionDesc);
                    
                    var webResponse = webException.Response;
                    switch (webException.Status)
                    {
                        case WebExceptionStatus.ConnectFailure:
                            break;
                        case WebExceptionStatus.RequestCanceled:
                            break;
                        case WebExceptionStatus.ProtocolError:
                            break;
                        case WebExceptionStatus.Timeout:
                            break;
                        default:
                            break;
                    }
                }
                else if (serializationException != null)
                {
                    Log.WarnFormat("[Monitor] OnAsyncError: {0} returned a serialization exception:\r\n{1}", 
                        deviceDescriptor, serializationException.ToString());
                }
                else
                {
                    var message = "No response";
                    if (response != null)
                    {
                        var responseStatus = response.ToResponseStatus();
                        if (responseStatus != null)
                        {
                            message = responseStatus.ToString();
                        }
                    }
                    Log.WarnFormat("[Monitor] OnAsyncGetError: {0} returned {1}\n  Exception: {2}",
                        deviceDescriptor, message, ex != null ? ex.ToString() : "No exception");
                }
            }
            else
            {
                var message = "(no exception, no response).";
                if (response != null && response.Result != null)
                {
                    message = "result: " + response.Result;
                }
                Log.WarnFormat("[Monitor] OnAsyncGetError: {0} returned with error: {1}",
                    deviceDescriptor, message);
            }

            EventHandler<EventArgs> contactFailed = ContactFailed;
            if (contactFailed != null)
            {
                contactFailed(this, EventArgs.Empty);
            }


            // avoid interfering with possible pending dispose...
            lock(syncLock)
            {
                if(pollTimer != null)
                {
                    pollTimer.Change(PollTimerInterval, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Timer is disabled until a valid response is received, when it is started again.
        /// Request is canceled if disposing.
        /// </summary>
        /// <param name="state"></param>
        private void OnPollTimerElapsed(object state)
        {
            // The whole step runs under the lock, so a pending address change, a reset request and
            // the marks are read as one consistent set for this request.
            lock (syncLock)
            {
                // An address change is applied only here, between requests, so the call in flight
                // keeps the contact it started with.
                if (nextContactInfo != null)
                {
                    contactInfo = nextContactInfo;
                    nextContactInfo = null;
                    resetAllMarks = true;
                }

                var deviceDescriptor = GetDeviceDescriptor();

                Log.InfoFormat("[Monitor] Sending GET(Context) Request again for {0} at {1}",
                    deviceDescriptor, contactInfo.Address);

                // Wrap context request
                if (resetAllMarks)
                {
                    Log.InfoFormat("[Monitor] GET(Context) request asks for complete context (marks all reset) for device {0}",
                        deviceDescriptor);
                    lastKnownBootMark = 0;
                    lastKnownGeneralMark = 0;
                    lastKnownInfoMark = 0;
                    lastKnownSettingsMark = 0;
                    lastKnownStatisticsMark = 0;

                    resetAllMarks = false;
                }

                var request = new ContextRequest()
                {
                    BootMark = lastKnownBootMark,
                    GeneralMark = lastKnownGeneralMark,
                    InfoMark = lastKnownInfoMark,
                    SettingsMark = lastKnownSettingsMark,
                    StatisticsMark = lastKnownStatisticsMark
                };

                // Make request. 
                httpClient = new ProtoBufServiceClient(contactInfo.Uri); //  This object can be reused for synchronous and asynchronous requests.
                httpClient.GetAsync<ContextRequestResponse>(request,
                    OnAsyncGetSuccess, OnAsyncGetError);
            }
        }

        private void Dispose(bool disposing)
        {
            // Rem. issue using asynchronous WS requests.
            // Something like a done event is needed to know the request was done, so the Dispose
            // can go to completion. (this is a problem when call fails too).
            if (disposing)
            {
                Log.DebugFormat("[Monitor] Stopping Device context monitoring for {0}",
                    GetDeviceDescriptor());

                Timer timer;
                lock (syncLock)
                {
                    // No more queries.
                    timer = pollTimer;
                    pollTimer = null;
                }

                if (timer != null)
                {
                    using (var eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset))
                    {
                        // Waiting on the handle ensures no timer callback is still running, so
                        // none can create a new client after the cancel below.
                        timer.Dispose(eventWaitHandle);
                        eventWaitHandle.WaitOne();
                    }
                }

                lock (syncLock)
                {
                    // No more callbacks to execute, but termination will wait for currently pending WS call to complete.
                    abortWhenCallCompletes = true;
                    if (httpClient != null)
                    {
                        httpClient.CancelAsync();
                    }

                }
            }
        }


        /// <summary>
        /// Return a string usefull for diagnostics. A SN or IP can be missing, we put something that
        /// works in every situation.
        /// </summary>
        private string GetDeviceDescriptor()
        {
            lock (syncLock)
            {
                // Address takes syncLock again; this works because Monitor locks are reentrant on
                // the same thread.
                return string.IsNullOrEmpty(serial) ?
                    string.Format(CultureInfo.InvariantCulture, "(unknown device at {0})", Address) :
                    "SN<" + serial + ">";
            }
        }
    }
}
