/*
 * Adds a process-wide server certificate callback whose result depends only on whether the
 * certificate subject, upper-cased, contains a fixed marker text.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ValtaNix.Service
{
    internal static class CertificateValidation
    {
        public static void RegisterValidator()
        {
            // Because this uses +=, calling RegisterValidator twice attaches the handler twice.
            ServicePointManager.ServerCertificateValidationCallback +=
                ValidateRemoteCertificate;
        }
 
        private static bool ValidateRemoteCertificate(
          object sender,
          X509Certificate cert,
          X509Chain chain,
          SslPolicyErrors policyErrors)
        {
            return cert.Subject.ToUpperInvariant().Contains("MATROX");
        }
    }
}
