using System;

namespace Common.IO
{
    /// <summary>
    /// A numbered sector made of blocks.
    /// </summary>
    public interface ISector
    {
        IBlock[] Blocks { get; set; }

        bool Permission { get; set; }

        bool Modified { get; set; }

        Int32 No { get; set; }
    }
}
