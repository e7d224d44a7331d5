namespace ValtaNix.Service
{
	/// <summary>
	/// Receives the progress of a file transfer after each block sent.
	/// </summary>
	public delegate void FileTransferProgressDelegate(FileTransferProgress progress);
}
