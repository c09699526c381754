using System;
using System.Net;

namespace Common.Http
{
    /// <summary>
    /// Answers the requests an HttpServer receives. HttpServer sets the status and closes the
    /// response around each call.
    /// </summary>
    public interface IHttpRequestHandler
    {
        void Handle(HttpListenerContext pContext);
    }
}
