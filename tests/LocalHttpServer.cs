/*
 * Answers each HTTP request on loopback with one fixed status code and an empty body. Tests call
 * FreePort to pick a port, the constructor starts the listener and a background loop, and Dispose
 * closes the listener, which ends that loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ElleLix.Historian.CloudConfigurator.Tests
{
    /// <summary>
    /// A loopback HTTP listener that answers every request with one status code.
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalHttpServer(int port, HttpStatusCode status)
        {
            this.Url = "http://127.0.0.1:" + port + "/";
            // HttpListener only accepts prefixes that end in a slash.
            this.listener.Prefixes.Add(this.Url);
            this.listener.Start();
            Task.Run(() =>
            {
                while (this.listener.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request arrives; closing the listener makes it
                        // throw, and both catches then end the task.
                        var context = this.listener.GetContext();
                        context.Response.StatusCode = (int)status;
                        context.Response.Close();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                }
            });
        }

        public string Url { get; }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and then released.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            this.listener.Close();
        }
    }
}
