using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace QuariDor.Tests
{
    /// <summary>
    /// A server on a free port of this machine that answers each request with the next status and
    /// body it was given.
    /// </summary>
    internal sealed class ScriptedServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public ScriptedServer(params (int Status, string Body)[] answers)
        {
            Url = "http://127.0.0.1:" + FreePort();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(() =>
            {
                foreach (var (status, body) in answers)
                {
                    var context = _listener.GetContext();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        /// <summary>
        /// A port of this machine where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose() => _listener.Close();
    }
}
