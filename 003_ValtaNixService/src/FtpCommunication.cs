/*
 * Moves single files between local disk and an FTP server. ReceiveFile downloads in one call;
 * SendFile uploads in buffered chunks and reports cumulative progress after each chunk through an
 * optional callback. When a chunk write fails, SendFile asks the server for the partial file's
 * size and reopens the upload in append mode from that point. Both methods return a success flag
 * and log most failures instead of throwing, and MaxAttempts caps both the attempts to open the
 * upload and the total recovery attempts.
 */
using System;
using System.IO;
using System.Net;

using log4net;


namespace ValtaNix.Service
{
    internal static class FtpCommunication
    {
        /// <summary>
        /// Returns true only after the whole response stream is copied and the response closed. Any
        /// exception in between is logged and gives false, possibly leaving a partial local file.
        /// </summary>
        public static bool ReceiveFile(string remoteSourceFile, string localDestinationFile)
        {
            Log.Debug("FtpCommunication.ReceiveFile started with remoteSourceFile=" + remoteSourceFile
                + " and localDestinationFile=" + localDestinationFile);

            // This example assumes the FTP site uses anonymous logon.
            // Copy the file from the ftp server

            var completed = false;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(remoteSourceFile);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                // File.Create replaces any existing destination file.
                using (Stream fileStream = File.Create(localDestinationFile))
                {
                    responseStream.CopyTo(fileStream);
                }
                response.Close();
                completed = true;
            }
            catch (Exception ex)
            {
                Log.Error("FtpCommunication.ReceiveFile " + "threw exception", ex);
            }

            Log.Debug("FtpCommunication.ReceiveFile completed.");
            return completed;
        }

        public static bool SendFile(string localSourceFile, string remoteDestinationFile, FileTransferProgressDelegate fileTransferCallback)
        {
            Log.Debug("FtpCommunication.SendFile started with localSourceFile=" +
                localSourceFile + " and remoteDestinationFile=" + remoteDestinationFile);

            bool completed = false;
            string username = "anonymous";
            string password = "janeDoe@contoso.com";

            FtpWebRequest request = null;
            FileStream inputFile = null;
            long size = 0;
            Stream requestStream = null;

            bool requestIsValid = false;
            int attempts = 0;
            int retries = 0;

            // A missing file, or an IOException or SecurityException while opening it, returns
            // false without logging; any other exception from opening reaches the caller.
            if (File.Exists(localSourceFile))
            {
                try
                {
                    inputFile = new FileStream(localSourceFile, FileMode.Open, FileAccess.Read);
                }
                catch (IOException)
                {
                    return false;
                }
                catch (System.Security.SecurityException)
                {
                    return false;
                }
            }

            if (inputFile == null)
            {
                return false;
            }

            //define buffer size in function of file size, with an upper and lower bound
            long intendedBufferSize = inputFile.Length / 20;
            // The buffer is one twentieth of the file size, clamped between 4 MiB and 64 MiB. For
            // example, a 200 MiB file gets 10 MiB, a 10 MiB file gets 4 MiB and a 2 GiB file gets
            // 64 MiB.
            long buffLength = Math.Min(64 * 1024 * 1024, Math.Max(4 * 1024 * 1024, intendedBufferSize));
            byte[] buffer = new byte[buffLength];

            // Up to MaxAttempts passes try to open the upload stream. Once one opens, the transfer
            // runs and the loop is left after that single pass, whether or not the final response
            // succeeded.
            do
            {
                try
                {
                    // Create the Web Request for sending data
                    size = inputFile.Length;
                    request = (FtpWebRequest)WebRequest.Create(remoteDestinationFile);
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(username, password);
                    request.ContentLength = size;

                    // Open request to send data and start pushing it over
                    requestStream = request.GetRequestStream();
                    requestIsValid = true;
                }
                catch (Exception exc)
                {
                    Log.Error("FtpCommunication.SendFile request.GetRequestStream() threw exception", exc);
                }


                if (requestIsValid)
                {
                    long fileOffset = 0;
                    long BytesTransferredSoFar = 0;
                    while (fileOffset < size)
                    {
                        long bytesToWrite = Math.Min(size - fileOffset, buffLength);   //execpt for the last buffer

                        inputFile.Read(buffer, 0, (int)bytesToWrite);

                        int internalOffset = 0;
                        bool writeCompleted = false;
                        long bytesLeftToWrite = bytesToWrite;

                        // Repeats the write of one chunk until it succeeds, resuming partway into
                        // the buffer after each recovery.
                        while (!writeCompleted)
                        {
                            try
                            {
                                requestStream.Write(buffer, internalOffset, (int)bytesLeftToWrite);
                                writeCompleted = true;
                                internalOffset = 0;
                                BytesTransferredSoFar += bytesLeftToWrite;

                                if (fileTransferCallback != null)
                                {
                                    // The callback runs on this thread between writes, so a slow
                                    // handler delays the upload.
                                    fileTransferCallback(new FileTransferProgress(request.RequestUri.Host, localSourceFile, size, BytesTransferredSoFar));
                                }
                            }
                            catch (Exception exc)
                            {
                                Log.Error("FtpCommunication.SendFile requestStream.Write() threw exception", exc);
                                requestIsValid = false;
                            }

                            // If there was a problem in the write, wait for the initial request to catch up and query 
                            // how many bytes.  The last loop for this file will reach the end and should recover then.
                            while (!requestIsValid && retries++ < MaxAttempts)
                            {
                                // retries is never reset per chunk, so at most MaxAttempts
                                // recoveries are made over the whole upload, not per failure.
                                try
                                {
                                    // Query actual size of partial file
                                    FtpWebRequest checkRequest = (FtpWebRequest)WebRequest.Create(remoteDestinationFile);
                                    checkRequest.Credentials = new NetworkCredential(username, password);
                                    checkRequest.Method = WebRequestMethods.Ftp.GetFileSize;
                                    FtpWebResponse checkResponse = (FtpWebResponse)checkRequest.GetResponse();
                                    long checkSize = checkResponse.ContentLength;
                                    checkResponse.Close();

                                    // Open a new request to send data
                                    internalOffset = (int)(checkSize % buffLength);
                                    // The resume point inside the buffer is the remote size modulo
                                    // the buffer length. For example, with a 4 MiB buffer,
                                    // fileOffset at 8 MiB and 9 MiB already on the server, writing
                                    // resumes 1 MiB into the buffer with 3 MiB left, and
                                    // ContentLength becomes the file size minus 9 MiB.
                                    bytesLeftToWrite = Math.Min(size - fileOffset, buffLength) - internalOffset;
                                    request = (FtpWebRequest)WebRequest.Create(remoteDestinationFile);
                                    // Append mode continues the partial remote file instead of
                                    // replacing it.
                                    request.Method = WebRequestMethods.Ftp.AppendFile;
                                    request.Credentials = new NetworkCredential(username, password);
                                    request.ContentLength = size - checkSize;

                                    // Open request to send data and start pushing it over
                                    requestStream = request.GetRequestStream();
                                    requestIsValid = true;
                                }
                                catch (Exception exc)
                                {
                                    Log.Error("FtpCommunication.SendFile access retry threw exception", exc);
                                }

                            }

                            // Once recoveries are used up, the upload fails at once, without
                            // another pass of the outer loop.
                            if (!requestIsValid)
                            {
                                inputFile.Close();
                                Log.Debug("FtpCommunication.SendFile gave up after " + MaxAttempts + " retries.");
                                return false;
                            }
                        }

                        // The offset advances by the whole chunk even after a resumed write,
                        // because the resumed remainder completed that chunk.
                        fileOffset += bytesToWrite;
                    }
                    try
                    {
                        inputFile.Close();
                        requestStream.Close();

                        // Closing the request stream and then reading the response finishes the
                        // upload; completed is set only if both steps succeed.
                        FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                        response.Close();
                        completed = true;
                    }
                    catch (Exception exc)
                    {
                        Log.Error("FtpCommunication.SendFile cleanup threw exception", exc);
                    }

                    break;
                }
            } while (!completed && ++attempts < MaxAttempts);

            // Reached on success and after every opening attempt fails; closing an already closed
            // FileStream does nothing.
            inputFile.Close();
            Log.Debug("FtpCommunication.SendFile completed: " + completed);
            return completed;
        }

        /// <summary>
        /// How many times a request is opened before the transfer is given up.
        /// </summary>
        private const int MaxAttempts = 3;

        private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(FileTransferProgressDelegate));
    }
}
