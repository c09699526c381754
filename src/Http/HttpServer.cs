/*
 * Hosts an HttpListener on one or more URL prefixes and hands each accepted request to an
 * IHttpRequestHandler. Start registers the prefixes, marks the server started and arms the first
 * asynchronous accept. Each WebRequestCallback completes one accept, arms the next and then runs
 * ProcessRequest, which sets the status code and closes the response. Stop closes the listener and
 * clears the started flag, so callbacks that arrive afterwards return without doing any work.
 */
using System;
using System.Net;
using System.Threading;

using Common.Logging;

namespace Common.Http
{
    public class HttpServer
    {
        public HttpServer()
        {
            mListener = null;
            mIsStarted = 0;
            mRequestHandler = null;
        }

        /// <summary>
        /// A second Start while started returns at once and ignores the new handler and prefixes;
        /// after Stop a fresh listener is created, because Stop sets mListener to null.
        /// </summary>
        public void Start(IHttpRequestHandler pRequestHandler, params String[] pUrlBaseArr)
        {
            // allow start only if not already started
            //
            if (mIsStarted != 0)
           {
               return;
           }

           if (mListener == null)
           {
               mListener = new HttpListener();
           }

           foreach (String urlBase in pUrlBaseArr)
           {
               mListener.Prefixes.Add(urlBase);
           }

            mRequestHandler = pRequestHandler;

            // set started
            Interlocked.Increment(ref mIsStarted);

            mListener.Start();

            if (cLog.IsInfoEnabled)
            {
                String str = "";
                foreach (String urlBase in pUrlBaseArr)
                {
                    if (str.Length > 0)
                    {
                        str += " ,";
                    }
                    // With prefixes "a" and "b" the loop builds ' "a" , "b"', so the log reads:
                    // HttpListener started on URL prefix(es) "a" , "b".
                    str = str + " \"" + urlBase + "\"";
                }
                cLog.Info("HttpListener started on URL prefix(es)" + str);
            }

            mListener.BeginGetContext(new AsyncCallback(WebRequestCallback), mListener);
        }


        public void Stop()
        {
            if ((mIsStarted != 0) && (mListener != null))
            {
                mListener.Close();
                mListener = null;

                Interlocked.Exchange(ref mIsStarted, 0);

                if (cLog.IsInfoEnabled)
                {
                    cLog.Info("HttpListener stopped");
                }
            }
        }

        protected void WebRequestCallback(IAsyncResult result)
        {
            // Do not process any more requests, if not already started
            //
            if (mIsStarted == 0)
            {
                return;
            }

            // Do not process any more requests, if already Disposed
            //
            if (mListener == null)
            {
                return;
            }


            HttpListenerContext context = null;

            try
            {
                // Note: The HttpListener.EndGetContext throws exceptions : See - 
                // ms-help://MS.MSDNQTR.v90.en/fxref_System.Net/html/94e1fd70-5c09-bcd1-eaac-5f12cd4dedb3.htm
                //
                context = mListener.EndGetContext(result);
                
                // The next accept is armed before processing, so further requests are taken while
                // this one is handled and their callbacks can run at the same time as it.
                mListener.BeginGetContext(new AsyncCallback(WebRequestCallback), mListener);

                ProcessRequest(context);
            }
            catch (Exception ex)
            {
                cLog.Error("WebRequestCallback() exception", ex);

                // A failed EndGetContext armed no next accept, so arm it here while this listener
                // is still the started one.
                if (context == null && mIsStarted != 0 && result.AsyncState == mListener)
                {
                    try
                    {
                        mListener.BeginGetContext(new AsyncCallback(WebRequestCallback), mListener);
                    }
                    catch (Exception exAccept)
                    {
                        cLog.Error("WebRequestCallback() exception", exAccept);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Status 200 is set first and stays unless the handler changes it; no handler gives 404
        /// and a handler exception gives 400, and the finally block closes the response in every
        /// case, so the response is complete once this returns.
        /// </summary>
        protected virtual void ProcessRequest(HttpListenerContext pContext)
        {
            HttpListenerResponse response = null;
            try
            {
                response = pContext.Response;
                response.StatusCode = 200;

                if (mRequestHandler != null)
                {
                    mRequestHandler.Handle(pContext);
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception exRequestHandlerDispatch)
            {
                cLog.Error("ProcessRequest() exception", exRequestHandlerDispatch);
                response.StatusCode = 400;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        private static readonly ILog cLog = LogFactory.GetLogger(typeof (HttpServer));

        private HttpListener mListener;
        /// <summary>
        /// Kept as an int so Interlocked can update it; nonzero means started.
        /// </summary>
        private int mIsStarted;
        private IHttpRequestHandler mRequestHandler;

        private const int cChunkSize = 512000;

    }
}
