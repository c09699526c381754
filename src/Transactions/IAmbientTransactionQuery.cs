using System;
using System.Runtime.InteropServices;

namespace Common.Transactions
{
    /// <summary>
    /// Asks for the ambient transaction. Current is null when there is none.
    /// </summary>
    [Guid("96EF619E-8A76-42C6-84BF-980F0D2ABD1E")]
    [ComVisible(true)]
    public interface IAmbientTransactionQuery
    {
        IAmbientTransaction Current { get; }
    }
}
