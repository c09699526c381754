using System;

namespace Common.IO
{
    /// <summary>
    /// A numbered block of data.
    /// </summary>
    public interface IBlock
    {
        Byte[] Data { get; set; }

        Int32 No { get; set; }
    }
}
