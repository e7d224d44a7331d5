/*
 * Holds a user name and a password kept as a character array so the password can be wiped, and
 * packs both into bytes and back for storage. Serialize and Deserialize share one
 * BinaryWriter/BinaryReader layout in UTF-8: a length-prefixed name string, a 32-bit character
 * count, then the password characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace ValtaNix.UI
{
    [Serializable]
    class UserCredentials : IDisposable
    {
        public UserCredentials(string username, char[] password)
        {
            UserName = username;
            // Copies the caller's array, so the caller can clear its own copy afterwards without
            // affecting this object. Deserialize relies on this.
            Password = new char[password.Length];
            password.CopyTo(Password, 0);
        }

        public string UserName { get; private set; }
        public char[] Password { get; set; }

        public static byte[] Serialize(UserCredentials credentials)
        {
            using (var ms = new MemoryStream(512))
            using (var writer = new BinaryWriter(ms, Encoding.UTF8))
            {
                // A null name is written as an empty string, so it reads back as empty, not null.
                writer.Write(credentials.UserName ?? string.Empty);
                writer.Write(credentials.Password.Length);
                writer.Write(credentials.Password);
                writer.Flush();
                return ms.ToArray();
            }
        }

        public static UserCredentials Deserialize(byte[] credentials)
        {
            using (var ms = new MemoryStream(credentials))
            using (var reader = new BinaryReader(ms, Encoding.UTF8))
            {
                string userName = reader.ReadString();
                int passwordLength = reader.ReadInt32();
                // Rejects a negative count, or one larger than the whole buffer, by returning null
                // before reading. Each UTF-8 character takes at least one byte, so a valid count
                // never exceeds the buffer length.
                if (passwordLength < 0 || passwordLength > ms.Length)
                    return null;
                char[] password = reader.ReadChars(passwordLength);
                var result = new UserCredentials(userName, password);
                Array.Clear(password, 0, password.Length);
                return result;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Blanks the name and zeroes the password characters in place. The object stays usable
        /// afterwards but holds no password.
        /// </summary>
        public void Dispose()
        {
            UserName = string.Empty;
            Array.Clear(Password, 0, Password.Length);
        }
        #endregion
    }

}
