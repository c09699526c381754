using System;

namespace Common.Threading
{
    /// <summary>
    /// A pool that runs queued work items, handed in by whoever builds a dispatcher. Secured and
    /// Unsecured give its two variants.
    /// </summary>
    public interface IThreadPool
    {
        bool QueueUserWorkItem(System.Threading.WaitCallback pCallback);

        IThreadPool Secured { get; }

        IThreadPool Unsecured { get; }
    }
}
