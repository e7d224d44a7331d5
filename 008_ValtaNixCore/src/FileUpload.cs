using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Progress of a file upload to a device, in bytes.
    /// </summary>
    [Serializable]
    public class FileUpload
    {
        public FileUpload(long uploadedSize, long size)
        {
            UploadedSize = uploadedSize;
            Size = size;
        }

        public long UploadedSize { get; private set; }
        public long Size { get; private set; }
    }
}
