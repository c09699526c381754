/*
 * Runs HttpServer on real loopback ports with small handlers. FreePrefix picks a port, and
 * StatusServedBy starts a server on it, fetches one path and stops the server even when the
 * request throws. The tests check that a handler's body reaches the client and that a stopped
 * server starts again on the same prefix. They also check the status given when the handler throws
 * and when there is no handler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

using Common.Http;
using Xunit;

namespace Common.Tests
{
    public class HttpServerTests
    {
        private class PathHandler : IHttpRequestHandler
        {
            public void Handle(HttpListenerContext pContext)
            {
                Byte[] body = Encoding.UTF8.GetBytes(pContext.Request.Url.AbsolutePath);
                pContext.Response.OutputStream.Write(body, 0, body.Length);
            }
        }

        private class ThrowingHandler : IHttpRequestHandler
        {
            public void Handle(HttpListenerContext pContext)
            {
                throw new InvalidOperationException("handler failed");
            }
        }

        private static String FreePrefix()
        {
            // Port 0 makes the system assign an unused port, which is read back and then released
            // so HttpServer can listen on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Int32 port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        private static HttpResponseMessage Get(String pUrl)
        {
            using (HttpClient client = new HttpClient())
            {
                // GetAsync buffers the whole body by default, so the returned message's content
                // can still be read after the client is disposed.
                return client.GetAsync(pUrl).Result;
            }
        }

        private static HttpStatusCode StatusServedBy(IHttpRequestHandler pHandler)
        {
            String prefix = FreePrefix();
            HttpServer server = new HttpServer();
            server.Start(pHandler, prefix);
            try
            {
                return Get(prefix + "any").StatusCode;
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task HandlerAnswersAndServerServesAgainAfterStop()
        {
            String prefix = FreePrefix();
            HttpServer server = new HttpServer();
            server.Start(new PathHandler(), prefix);
            HttpResponseMessage first = Get(prefix + "first");
            // Stopping and then starting again on the same prefix must work; the "/second" body
            // shows the restarted server answered.
            server.Stop();
            server.Start(new PathHandler(), prefix);
            HttpResponseMessage second = Get(prefix + "second");
            server.Stop();

            Assert.Equal(HttpStatusCode.OK, first.StatusCode);
            Assert.Equal("/first", await first.Content.ReadAsStringAsync());
            Assert.Equal("/second", await second.Content.ReadAsStringAsync());
        }

        [Fact]
        public void ThrowingHandlerGivesBadRequest()
        {
            Assert.Equal(HttpStatusCode.BadRequest, StatusServedBy(new ThrowingHandler()));
        }

        [Fact]
        public void NoHandlerGivesNotFound()
        {
            // Start accepts a null handler, and the request is then answered with 404.
            Assert.Equal(HttpStatusCode.NotFound, StatusServedBy(null));
        }
    }
}
