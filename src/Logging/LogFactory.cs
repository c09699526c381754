using System;
using System.Diagnostics;

namespace Common.Logging
{
    /// <summary>
    /// Hands out logs that write through System.Diagnostics.Trace, so the application's trace
    /// listeners decide where the lines go.
    /// </summary>
    public static class LogFactory
    {
        #region Private Class Trace Log
        private class TraceLog : ILog
        {
            public TraceLog(Type pType)
            {
                mTypeName = pType.FullName;
            }

            public bool IsInfoEnabled
            {
                get
                {
                    return true;
                }
            }

            public void Info(String pMessage)
            {
                Trace.TraceInformation("{0}: {1}", mTypeName, pMessage);
            }

            public void Error(String pMessage, Exception pEx)
            {
                Trace.TraceError("{0}: {1} {2}", mTypeName, pMessage, pEx);
            }

            private String mTypeName;
        }
        #endregion

        /// <summary>
        /// Each line the returned log writes names pType.
        /// </summary>
        public static ILog GetLogger(Type pType)
        {
            return new TraceLog(pType);
        }
    }
}
