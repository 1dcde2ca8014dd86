/*
 * Answers tests' HTTP requests with canned pages over loopback by installing itself as
 * HttpClient's default proxy. The constructor starts an endless accept loop that answers each
 * connection on its own task. Requests records each address before any wait on Release.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebMDf.Tests
{
    /// <summary>
    /// A page server on 127.0.0.1 set as HttpClient's proxy: every address gets a page, but 404 where the
    /// path holds "missing", and one whose path holds "slow" waits for Release.
    /// </summary>
    public sealed class PageServer
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        /// <summary>
        /// Once set, it stays set, so later slow requests pass at once.
        /// </summary>
        public readonly ManualResetEventSlim Release = new ManualResetEventSlim();

        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public PageServer()
        {
            this.listener.Start();
            // The listener must be started before its port is read here.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)this.listener.LocalEndpoint).Port);
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await this.listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => this.Answer(client));
                }
            });
        }

        private void Answer(TcpClient client)
        {
            using (client)
            {
                var reader = new StreamReader(client.GetStream());
                // Through a proxy the request target is the full address, so "missing" or "slow"
                // may match anywhere in it.
                var url = reader.ReadLine().Split(' ')[1];
                while (reader.ReadLine() != "")
                {
                }
                this.Requests.Enqueue(url);
                if (url.Contains("slow"))
                    this.Release.Wait();
                var status = url.Contains("missing") ? "404 Not Found" : "200 OK";
                // Content-Length 13 is the length of "<html></html>".
                client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 13\r\nConnection: close\r\n\r\n<html></html>"));
            }
        }
    }
}
