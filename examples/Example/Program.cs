/*
 * Starts an HttpServer on the loopback address with a handler that answers each request with the
 * path it asked for. It then fetches two paths from it with HttpClient, prints each status code,
 * path and body, and stops the server.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;

using Common.Http;

namespace Example
{
    /// <summary>
    /// Serves each request's path back to it, asks for two paths and prints the answers.
    /// </summary>
    public class Program
    {
        private class PathHandler : IHttpRequestHandler
        {
            public void Handle(HttpListenerContext pContext)
            {
                Byte[] body = Encoding.UTF8.GetBytes("you asked for " + pContext.Request.Url.AbsolutePath);
                pContext.Response.OutputStream.Write(body, 0, body.Length);
            }
        }

        public static void Main(String[] pArgs)
        {
            // Sends Trace output to the console as well.
            Trace.Listeners.Add(new ConsoleTraceListener());

            String prefix = "http://127.0.0.1:" + (pArgs.Length > 0 ? pArgs[0] : "8080") + "/";
            HttpServer server = new HttpServer();
            server.Start(new PathHandler(), prefix);

            using (HttpClient client = new HttpClient())
            {
                foreach (String path in new[] { "hello", "orders/42" })
                {
                    // Result blocks until the response arrives, so the requests go one after
                    // another; "orders/42" comes back as "you asked for /orders/42".
                    HttpResponseMessage response = client.GetAsync(prefix + path).Result;
                    Console.WriteLine("{0} {1}: {2}", (Int32)response.StatusCode, path, response.Content.ReadAsStringAsync().Result);
                }
            }

            server.Stop();
        }
    }
}
