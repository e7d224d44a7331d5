// Stand-in for the network encoder and decoder that ValtaNix.Service manages (a device is not
// rebuilt here: this only lets the service run). One process answers for both devices, each on
// its own loopback address: HTTPS on port 443 with a self-signed certificate made at start (its
// subject holds what the service's CertificateValidation looks for), speaking the route scheme
// of stubs/ServiceStack (<METHOD> /<RequestTypeName>, protobuf request in the body for PUT, POST
// and PATCH, base64url in the query parameter "p" for GET and DELETE, protobuf response), and
// plain HTTP on port 80 for the UPnP description document /description.xml.
// Fail-safe files arrive by FTP (pyftpdlib, started by start.sh) in <ftp root>/failsafe/.
//
// Arguments: name=value pairs, all optional:
//   encoder=127.0.0.2 decoder=127.0.0.3 encoderSerial=E0000001 decoderSerial=D0000001
//   encoderFtpRoot=DIR decoderFtpRoot=DIR user=admin password=DEFAULT_DEVICE_PASSWORD
//   httpsPort=443 httpPort=80
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Garvevik.Types;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace DeviceStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["encoder"] = "127.0.0.2",
                ["decoder"] = "127.0.0.3",
                ["encoderSerial"] = "E0000001",
                ["decoderSerial"] = "D0000001",
                ["encoderFtpRoot"] = Path.Combine(Path.GetTempPath(), "valtanix-devices", "encoder"),
                ["decoderFtpRoot"] = Path.Combine(Path.GetTempPath(), "valtanix-devices", "decoder"),
                ["user"] = "admin",
                ["password"] = "DEFAULT_DEVICE_PASSWORD",
                ["httpsPort"] = "443",
                ["httpPort"] = "80",
            };
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                if (equals > 0)
                {
                    options[arg.Substring(0, equals)] = arg.Substring(equals + 1);
                }
            }

            var devices = new Dictionary<IPAddress, FakeDevice>();
            foreach (DeviceType type in new[] { DeviceType.Encoder, DeviceType.Decoder })
            {
                string key = type == DeviceType.Encoder ? "encoder" : "decoder";
                var device = new FakeDevice(type, options[key + "Serial"], IPAddress.Parse(options[key]),
                    Path.Combine(options[key + "FtpRoot"], "failsafe"), options["user"], options["password"]);
                devices.Add(device.Address, device);
            }

            int httpsPort = int.Parse(options["httpsPort"]);
            int httpPort = int.Parse(options["httpPort"]);
            X509Certificate2 certificate = CreateCertificate(devices.Keys);

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                foreach (IPAddress address in devices.Keys)
                {
                    // Both devices of this stub share one process, one port pair and one
                    // certificate that names both addresses, while each real device answers from
                    // its own host.
                    kestrel.Listen(address, httpsPort, listen => listen.UseHttps(certificate));
                    kestrel.Listen(address, httpPort);
                }
            });

            WebApplication app = builder.Build();
            app.Run(context => HandleAsync(context, devices, httpsPort));
            Console.WriteLine("Device stand-in: encoder {0} (SN {1}), decoder {2} (SN {3}), https port {4}, http port {5}",
                options["encoder"], options["encoderSerial"], options["decoder"], options["decoderSerial"], httpsPort, httpPort);
            app.Run();
        }

        private static async Task HandleAsync(HttpContext context, Dictionary<IPAddress, FakeDevice> devices, int httpsPort)
        {
            FakeDevice device;
            IPAddress local = context.Connection.LocalIpAddress;
            if (local == null || !devices.TryGetValue(local.IsIPv4MappedToIPv6 ? local.MapToIPv4() : local, out device))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            string name = context.Request.Path.Value.TrimStart('/');
            if (context.Connection.LocalPort != httpsPort)
            {
                // Plain HTTP serves the UPnP description document only.
                if (name == "description.xml" && context.Request.Method == HttpMethods.Get)
                {
                    context.Response.ContentType = "text/xml";
                    await context.Response.WriteAsync(device.DescriptionDocument());
                }
                else
                {
                    context.Response.StatusCode = StatusCodes.Status404NotFound;
                }

                return;
            }

            byte[] body;
            if (context.Request.Method == HttpMethods.Get || context.Request.Method == HttpMethods.Delete)
            {
                string encoded = context.Request.Query["p"].ToString().Replace('-', '+').Replace('_', '/');
                body = Convert.FromBase64String(encoded.PadRight(encoded.Length + (4 - encoded.Length % 4) % 4, '='));
            }
            else
            {
                using (var buffer = new MemoryStream())
                {
                    await context.Request.Body.CopyToAsync(buffer);
                    body = buffer.ToArray();
                }
            }

            string user = null;
            string password = null;
            string authorization = context.Request.Headers.Authorization.ToString();
            if (authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string userPass = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                int colon = userPass.IndexOf(':');
                if (colon >= 0)
                {
                    user = userPass.Substring(0, colon);
                    password = userPass.Substring(colon + 1);
                }
            }

            int status;
            object response = device.Handle(context.Request.Method, name, body, user, password, out status);
            context.Response.StatusCode = status;
            if (status == StatusCodes.Status401Unauthorized)
            {
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"device\"";
            }

            if (response != null)
            {
                byte[] bytes;
                using (var buffer = new MemoryStream())
                {
                    ProtoBuf.Serializer.NonGeneric.Serialize(buffer, response);
                    bytes = buffer.ToArray();
                }

                context.Response.ContentType = "application/x-protobuf";
                context.Response.ContentLength = bytes.Length;
                await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// A self-signed certificate for the device addresses; the service accepts a certificate
        /// whose subject contains "MATROX".
        /// </summary>
        private static X509Certificate2 CreateCertificate(IEnumerable<IPAddress> addresses)
        {
            using (RSA rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=MATROX device stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                foreach (IPAddress address in addresses)
                {
                    names.AddIpAddress(address);
                }

                request.CertificateExtensions.Add(names.Build());
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
                }
            }
        }
    }
}
