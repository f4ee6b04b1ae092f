/*
 * Serves one gzip-compressed response from a local HttpListener. The test checks that
 * WebClientGzip asks for gzip and returns the text decompressed, then that the same client reads a
 * local file URI unchanged.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AlbeLix.Components.Net;
using Xunit;

namespace EasyPDF.Tests
{
    public class WebClientGzipTests
    {
        [Fact]
        public async Task GzipBodyComesBackUnpacked_FileAddressDownloadsUnchanged()
        {
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            string acceptEncoding = null;
            var served = Task.Run(() =>
            {
                var context = listener.GetContext();
                acceptEncoding = context.Request.Headers["Accept-Encoding"];
                using var packed = new MemoryStream();
                // leaveOpen keeps packed usable after the GZip stream is disposed, and disposing
                // is what writes the compressed tail.
                using (var gzip = new GZipStream(packed, CompressionMode.Compress, true))
                    gzip.Write(Encoding.UTF8.GetBytes("hello gzip"));
                context.Response.AddHeader("Content-Encoding", "gzip");
                context.Response.OutputStream.Write(packed.ToArray());
                context.Response.Close();
            });

            using var client = new WebClientGzip();
            Assert.Equal("hello gzip", client.DownloadString($"http://127.0.0.1:{port}/"));
            // Awaited before the header check, because acceptEncoding is set on the server task.
            await served;
            Assert.Contains("gzip", acceptEncoding);

            var file = Path.GetTempFileName();
            File.WriteAllText(file, "plain file");
            try
            {
                // A file URI involves no HTTP headers, so the body comes back exactly as written.
                Assert.Equal("plain file", client.DownloadString(new Uri(file)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the OS pick an unused port, which is then released for the
            // HttpListener.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
