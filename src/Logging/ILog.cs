using System;

namespace Common.Logging
{
    /// <summary>
    /// The log a class writes its informational lines and failures to.
    /// </summary>
    public interface ILog
    {
        bool IsInfoEnabled { get; }

        void Info(String pMessage);

        void Error(String pMessage, Exception pEx);
    }
}
