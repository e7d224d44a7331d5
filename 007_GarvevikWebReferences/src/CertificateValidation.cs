/*
 * Registers a process-wide TLS server certificate callback that accepts a certificate only when
 * its upper-cased subject contains a fixed marker.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Garvevik.WebReferences
{
    public static class CertificateValidation
    {
        public static void RegisterValidator()
        {
            // This adds to a static delegate, so each call attaches the handler again.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
        }

        static private bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors)
        {
            // Upper-casing first makes the match case-insensitive.
            return cert.Subject.ToUpper().Contains("MATROX");
        }
    }
}
