namespace ValtaNix.Service
{
    /// <summary>
    /// Snapshot reported after each written chunk. Transferred is cumulative and reaches TotalSize
    /// on the last report. HostAddress holds the host part of the request URI.
    /// </summary>
    public class FileTransferProgress
    {
        public FileTransferProgress(string hostAddress,
                             string fileName, long totalSize, long transferred)
        {
            HostAddress = hostAddress;
            FileName = fileName;
            TotalSize = totalSize;
            Transferred = transferred;
        }

        /// <summary>
        /// The host to which the file is being uploaded.
        /// </summary>
        public string HostAddress { get; private set; }

        /// <summary>
        /// The name of the file being uploaded.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// The amount of data to be transfered, in bytes.
        /// </summary>
        public long TotalSize { get; private set; }

        /// <summary>
        /// The amount of data that was transfered thus far, in bytes.
        /// </summary>
        public long Transferred { get; private set; }
    }
}
