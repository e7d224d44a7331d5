/*
 * Declares a static class with no members, so it cannot be instantiated.
 */
using System.Security.Cryptography;

namespace Matrox.Utilities
{
    static public class EncryptionHelper
    {
    }
}
