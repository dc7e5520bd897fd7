using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Ionic.Zip;
using ModuleShared;
using Xunit;

namespace SpaceEngineersModule.Tests
{
    public class TorchTests
    {
        [Fact]
        public void UpdateWithTorchDownloadsAndExtractsTorchServerThenEndsStoppedOrFailed()
        {
            var host = new Uri(SpaceEngineersApp.TorchServerURL).Host;
            using var key = RSA.Create(2048);
            var request = new CertificateRequest($"CN={host}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            // Only the public part goes into the root store; the server side keeps the copy that
            // has the private key.
            using var trusted = X509CertificateLoader.LoadCertificate(certificate.Export(X509ContentType.Cert));
            using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            root.Open(OpenFlags.ReadWrite);
            // Put in the current user's root store so TLS to the Torch host trusts the self-signed
            // certificate. It is taken out again in finally.
            root.Add(trusted);
            var zip = new MemoryStream();
            using (var archive = new ZipFile())
            {
                archive.AddEntry("Torch.Server.exe", "torch stand-in");
                archive.Save(zip);
            }
            // Port 0 lets the system pick a free port.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // Not awaited, and it answers one connection only, so the second Update gets no
            // response.
            _ = ServeOnceAsync(proxy, certificate, zip.ToArray());
            var systemProxy = HttpClient.DefaultProxy;
            // DefaultProxy is shared by the whole process, so the old value is put back in
            // finally.
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{((IPEndPoint)proxy.LocalEndpoint).Port}");
            try
            {
                using var h = new Harness();
                HostSettings.Set(h.Module, h.Config, "SpaceEngineers.UseTorch", "true");

                h.App.Update();
                Assert.True(Harness.WaitFor(() => File.Exists(Path.Combine(h.App.WorkingDir, "Torch.Server.exe"))));
                Assert.True(Harness.WaitFor(() => h.App.State == ApplicationState.Stopped));

                // With the proxy stopped, the next download cannot connect, and Update must end
                // Failed.
                proxy.Stop();
                h.App.Update();
                Assert.True(Harness.WaitFor(() => h.App.State == ApplicationState.Failed));
            }
            finally
            {
                HttpClient.DefaultProxy = systemProxy;
                root.Remove(trusted);
                proxy.Stop();
            }
        }

        // A proxy that answers one CONNECT, ends TLS with the certificate and serves body to the request inside.
        private static async Task ServeOnceAsync(TcpListener proxy, X509Certificate2 certificate, byte[] body)
        {
            using var client = await proxy.AcceptTcpClientAsync();
            var stream = client.GetStream();
            // The CONNECT request head is read and dropped before the tunnel is acknowledged.
            await ReadHeadAsync(stream);
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
            using var tls = new SslStream(stream);
            await tls.AuthenticateAsServerAsync(certificate);
            await ReadHeadAsync(tls);
            // Content-Length and Connection: close tell the client where the zip ends.
            await tls.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
            await tls.WriteAsync(body);
        }

        private static async Task ReadHeadAsync(Stream stream)
        {
            var head = new StringBuilder();
            var one = new byte[1];
            // Reads one byte at a time so nothing past the blank line is used up. On the raw
            // stream, the next bytes are the TLS ClientHello.
            while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one) == 1)
            {
                head.Append((char)one[0]);
            }
        }
    }
}
