/*
 * Carries two sizes, an uploaded size and a total size, set once through the constructor and
 * serializable.
 */
namespace ValtaNix.Service
{
    using System;

    [Serializable]
    public class FileUpload
    {
        public FileUpload(long uploadedSize, long size)
        {
            this.UploadedSize = uploadedSize;
            this.Size = size;
        }

        public long UploadedSize { get; private set; }
        public long Size { get; private set; }
    }
}
