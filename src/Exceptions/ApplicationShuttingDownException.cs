/*
 * Exception type with no data of its own; its three constructors pass the message and inner
 * exception straight to ApplicationException.
 */
using System;

namespace Common.Exceptions
{
    public class ApplicationShuttingDownException :
        ApplicationException
    {
        #region constructors
        public ApplicationShuttingDownException() : base() {}
        public ApplicationShuttingDownException(String pMessage) : base(pMessage) {}
        public ApplicationShuttingDownException(String pMessage, Exception pEx) : base(pMessage, pEx) {}
        #endregion
    }
}
