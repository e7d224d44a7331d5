/*
 * Stores one set of user credentials in a fixed per-user file, encrypted with the Windows Data
 * Protection API in the current user's scope, and reads it back. Save serializes, encrypts with an
 * entropy value and writes; Load reads the whole file, decrypts with the same entropy and
 * deserializes. Plaintext and entropy buffers are cleared once used, and the listed file
 * exceptions are logged and reported as false or null.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ValtaNix.UI
{
    static class UserPersistedInfo
    {
        /// <summary>
        /// Returns a new array on every read, so each caller can clear its copy without changing
        /// what the other method gets. Unprotect succeeds only if Save and Load pass identical
        /// entropy.
        /// </summary>
        private static byte[] SaltCopy
        {
            get { return new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; }
        }
        
        public static bool Save(UserCredentials credentials)
        {
            byte[] serializedInfo = UserCredentials.Serialize(credentials);
            byte[] saltCopy = SaltCopy;

            // Encrypt the info using DataProtectionScope.CurrentUser. The result can be decrypted
            //  only by the same current user. 
            byte[] protectedInfo = ProtectedData.Protect(serializedInfo, saltCopy,
                                                         DataProtectionScope.CurrentUser);

            Array.Clear(serializedInfo, 0, serializedInfo.Length);
            Array.Clear(saltCopy, 0, saltCopy.Length);

            FileStream _fileStream = null;
            // Every catch clause below logs the exception and falls through to return false.
            // FileNotFoundException must stay above IOException, its base class, or the clause
            // order will not compile.
            try
            {
                // Creates the data folders first so the open does not fail on a missing directory.
                // FileMode.Create overwrites any earlier file.
                FileLocations.EnsureDataFilePathsExist();
                _fileStream = new FileStream(FileLocations.UserCredentialsFilePath,
                                             FileMode.Create, 
                                             FileAccess.Write);
                // Write the encrypted info to a fixed file path.
                _fileStream.Write(protectedInfo, 0, protectedInfo.Length);
                // The finally block still runs after this return, disposing the stream and
                // flushing the bytes before the caller sees true.
                return true;
            }
            catch (ArgumentException ex)
            {
                Log.Warn("PersistInfo failed.", ex);
            }
            catch (NotSupportedException ex)
            {
                Log.Warn("PersistInfo failed.", ex);
            }
            catch (FileNotFoundException ex)
            {
                Log.Warn("PersistInfo failed.", ex);
            }
            catch (IOException ex)
            {
                Log.Warn("PersistInfo failed.", ex);
            }
            catch (System.Security.SecurityException ex)
            {
                Log.Warn("PersistInfo failed.", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Warn("PersistInfo failed.", ex);
            }
            catch (ObjectDisposedException ex)
            {
                Log.Warn("PersistInfo failed.", ex);
            }
            finally
            {
                if (_fileStream != null)
                    _fileStream.Dispose();
            }
            return false;
        }

        public static UserCredentials Load()
        {
            var fileInfo = new FileInfo(FileLocations.UserCredentialsFilePath);
            // A missing file skips everything and returns null, the same result as a failed read.
            if (fileInfo.Exists)
            {
                FileStream _fileStream = null;   
                byte[] serializedInfo = null;
                
                // Read the encrypted info from a file.
                try
                {
                    _fileStream = new FileStream(FileLocations.UserCredentialsFilePath,
                                                 FileMode.Open, FileAccess.Read);
                    // The buffer is sized from the length FileInfo reported. A single Read must
                    // fill it exactly; otherwise no decryption is tried and null is returned.
                    byte[] encrypted = new byte[fileInfo.Length];
                    if (_fileStream.Read(encrypted, 0, encrypted.Length) == encrypted.Length)
                    {
                        // At this point serializedInfo holds the entropy copy, not serialized
                        // data, and finally clears it.
                        serializedInfo = SaltCopy;
                        byte[] decryptedInfo = ProtectedData.Unprotect(encrypted, serializedInfo,
                                                                       DataProtectionScope.CurrentUser);
                        // Deserialize may return null for a bad length. Its result keeps its own
                        // copy of the password, so the decrypted buffer can be zeroed before
                        // returning.
                        UserCredentials info = UserCredentials.Deserialize(decryptedInfo);
                        Array.Clear(decryptedInfo, 0, decryptedInfo.Length);
                        return info;
                    }
                }
                catch (ArgumentException ex)
                {
                    Log.Warn("RetrieveInfo failed.", ex);
                }
                catch (NotSupportedException ex)
                {
                    Log.Warn("RetrieveInfo failed.", ex);
                }
                catch (FileNotFoundException ex)
                {
                    Log.Warn("RetrieveInfo failed.", ex);
                }
                catch (IOException ex)
                {
                    Log.Warn("RetrieveInfo failed.", ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    Log.Warn("RetrieveInfo failed.", ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Warn("RetrieveInfo failed.", ex);
                }
                catch (ObjectDisposedException ex)
                {
                    Log.Warn("RetrieveInfo failed.", ex);
                }
                finally
                {
                    // Runs on every path, including the early return, clearing the entropy copy if
                    // one was made and closing the stream.
                    if (serializedInfo != null)
                        Array.Clear(serializedInfo, 0, serializedInfo.Length);
                    if (_fileStream != null)
                        _fileStream.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// log4net logger named after this class, used by the catch clauses of both methods.
        /// </summary>
        static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(UserPersistedInfo));
    }
}
