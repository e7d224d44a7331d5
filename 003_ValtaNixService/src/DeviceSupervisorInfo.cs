using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace ValtaNix.Service
{
    internal class DeviceProxyData
    {
        public String SerialNumber { get; set; }
        public int RetryCount { get; set; }
        public bool DefaultCredentialWasTried { get; set; }
        public System.Net.IPAddress Address { get; set; }
        public DeviceLocation Location { get; set; }
    }

    internal static class DeviceSupervisorInfo
    {
        /// <summary>Get a salt for data protection.</summary>

        private static byte[] SaltCopy { get { return new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }; } }
        private static readonly log4net.ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static bool PersistInfo(byte[] info)
        {
            byte[] salt = SaltCopy;
            byte[] protectedInfo = ProtectedData.Protect(info, salt, DataProtectionScope.LocalMachine);
            Array.Clear(salt, 0, salt.Length);

            FileStream stream = null;
            try
            {
                try
                {
                    stream = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
                    stream.Write(protectedInfo, 0, protectedInfo.Length);
                    return true;
                }
                catch (ArgumentException e)
                {
                    Log.Warn("PersistInfo failed.", e);
                }
                catch (NotSupportedException e)
                {
                    Log.Warn("PersistInfo failed.", e);
                }
                catch (FileNotFoundException e)
                {
                    Log.Warn("PersistInfo failed.", e);
                }
                catch (IOException e)
                {
                    Log.Warn("PersistInfo failed.", e);
                }
                catch (System.Security.SecurityException e)
                {
                    Log.Warn("PersistInfo failed.", e);
                }
                catch (UnauthorizedAccessException e)
                {
                    Log.Warn("PersistInfo failed.", e);
                }
                catch (ObjectDisposedException e)
                {
                    Log.Warn("PersistInfo failed.", e);
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            return false;
        }

        public static byte[] RetrieveInfo()
        {
            FileInfo fileInfo = new FileInfo(FilePath);
            if (fileInfo.Exists)
            {
                FileStream stream = null;
                byte[] salt = null;

                try
                {
                    try
                    {
                        stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                        byte[] protectedInfo = new byte[fileInfo.Length];
                        if (stream.Read(protectedInfo, 0, protectedInfo.Length) == protectedInfo.Length)
                        {
                            salt = SaltCopy;
                            return ProtectedData.Unprotect(protectedInfo, salt, DataProtectionScope.LocalMachine);
                        }
                    }
                    catch (ArgumentException e)
                    {
                        Log.Warn("RetrieveInfo failed.", e);
                    }
                    catch (NotSupportedException e)
                    {
                        Log.Warn("RetrieveInfo failed.", e);
                    }
                    catch (FileNotFoundException e)
                    {
                        Log.Warn("RetrieveInfo failed.", e);
                    }
                    catch (IOException e)
                    {
                        Log.Warn("RetrieveInfo failed.", e);
                    }
                    catch (System.Security.SecurityException e)
                    {
                        Log.Warn("RetrieveInfo failed.", e);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        Log.Warn("RetrieveInfo failed.", e);
                    }
                    catch (ObjectDisposedException e)
                    {
                        Log.Warn("RetrieveInfo failed.", e);
                    }
                }
                finally
                {
                    if (salt != null)
                    {
                        Array.Clear(salt, 0, salt.Length);
                    }
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }

            return new byte[] { };
        }

        private static readonly String FilePath = System.IO.Path.Combine(FileLocations.LocalDataFilesFolder, "ValtaNix.dat");
    }

}
