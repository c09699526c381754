using System;
using System.Runtime.InteropServices;

namespace Common.Transactions
{
    /// <summary>
    /// The ambient transaction, as an Object so that COM callers need not know its type.
    /// </summary>
    [Guid("E1A7DF96-23E7-48F6-8129-C0AB71C1F7F4")]
    [ComVisible(true)]
    public interface IAmbientTransaction
    {
        Object Transaction { get; }
    }
}
