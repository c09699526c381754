/*
 * Gathers exceptions passed to Add into a private list, in the order they were added, and exposes
 * them read-only through Exceptions.
 */
using System;
using System.Collections.Generic;

namespace Common.Exceptions
{
    /// <summary>
    /// Holds the failure of each event handler that threw during one dispatch.
    /// </summary>
    public class MulticastEventDispatchException :
        ApplicationException
    {
        #region constructors
        public MulticastEventDispatchException(String pMessage) : base(pMessage) {}
        #endregion

        public void Add(Exception pEx)
        {
            mExceptions.Add(pEx);
        }

        public IList<Exception> Exceptions
        {
            get
            {
                // AsReadOnly wraps the live list without copying, so exceptions added later show
                // through it.
                return mExceptions.AsReadOnly();
            }
        }

        #region Data Members
        private List<Exception> mExceptions = new List<Exception>();
        #endregion
    }
}
