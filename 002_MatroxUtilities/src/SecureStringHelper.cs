using System.Security;

namespace Matrox.Utilities
{
    /// <summary>
    /// Helps building secure strings.
    /// </summary>
    public static class SecureStringHelper
    {
        /// <summary>
        /// Copies the characters into a new read-only secure string.
        /// </summary>
        /// <param name="characters">The characters; null gives an empty secure string.</param>
        public static SecureString ToSecureString(char[] characters)
        {
            var secureString = new SecureString();
            if (characters != null)
            {
                foreach (char character in characters)
                {
                    secureString.AppendChar(character);
                }
            }
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
