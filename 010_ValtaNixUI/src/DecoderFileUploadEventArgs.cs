/*
 * Event payload pairing a decoder Device with the FileUpload involved; both are set in the
 * constructor and read-only from outside.
 */
using System;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    public class DecoderFileUploadEventArgs : EventArgs
    {
        public DecoderFileUploadEventArgs(Device device, FileUpload fileUpload)
        {
            Device = device;
            FileUpload = fileUpload;
        }

        public Device Device { get; private set; }

        public FileUpload FileUpload { get; private set; }
    }
}
