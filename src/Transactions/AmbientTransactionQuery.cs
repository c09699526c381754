/*
 * COM-visible query for the ambient System.Transactions transaction: Current returns null when
 * there is none, and otherwise a new wrapper.
 */
using System;
using System.Runtime.InteropServices;
using System.Transactions;

using Common.Logging;

namespace Common.Transactions
{
    [Guid("E8034547-ABCE-4050-8D68-76A797A012DB")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAmbientTransactionQuery))]
    [ComVisible(true)]
    public class AmbientTransactionQuery : IAmbientTransactionQuery
    {
        #region Private Class Ambient Transaction
        private class AmbientTransaction : IAmbientTransaction
        {
            /// <summary>
            /// The transaction is read again on every access rather than captured, so a wrapper
            /// read later or on another thread shows that context's ambient transaction, which may
            /// be null.
            /// </summary>
            public Object Transaction
            {
                get
                {
                    return System.Transactions.Transaction.Current;
                }
            }
        }
        #endregion

        #region IAmbientTransactionQuery implementations
        public IAmbientTransaction Current
        {
            get
            {
                if (System.Transactions.Transaction.Current == null)
                {
                    return null;
                }
                return new AmbientTransaction();
            }
        }

        #endregion

    }
}
