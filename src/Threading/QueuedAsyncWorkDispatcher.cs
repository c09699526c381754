/*
 * Runs queued items through a callback on an IThreadPool, one run at a time and in queue order.
 * QueueWork enqueues under a lock on the queue and schedules a pool run only when mWorkPending is
 * false. Each run handles one item (DoWork) or a batch of up to mStepTotal items (DoWorkCol), then
 * schedules the next run while items remain, and clears mWorkPending only when the queue is empty.
 * The constructor picks which of the two methods runs, and the ThreadPool property picks the
 * pool's Unsecured variant here or its Secured variant in the subclass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Logging;

namespace Common.Threading
{
    public class QueuedAsyncWorkDispatcher<T> where T: class
    {
        public delegate void WaitCallback(T pObject);

        public delegate void WaitCallbackCol(T[] pObjectCol);

        public QueuedAsyncWorkDispatcher(WaitCallback pCallback, IThreadPool pThreadPoolToUse)
        {
            CommonConstruct(pCallback, null, 0, pThreadPoolToUse);
        }

        /// <summary>
        /// With pSingleDepth true, QueueWork adds an item only when none is waiting, so at most one
        /// item waits behind the one being processed and later arrivals are dropped.
        /// </summary>
        public QueuedAsyncWorkDispatcher(WaitCallback pCallback, IThreadPool pThreadPoolToUse, bool pSingleDepth)
        {
            CommonConstruct(pCallback, null, 0, pThreadPoolToUse);
            mIsSingleDepth = pSingleDepth;
        }


        /// <summary>
        /// Batch mode: each run passes up to pStepTotal items to the callback at once.
        /// </summary>
        public QueuedAsyncWorkDispatcher(WaitCallbackCol pCallbackCol, int pStepTotal, IThreadPool pThreadPoolToUse)
        {
            CommonConstruct(null, pCallbackCol, pStepTotal, pThreadPoolToUse);
        }

        private void CommonConstruct(WaitCallback pCallback, WaitCallbackCol pCallbackCol, int pStepTotal, IThreadPool pThreadPoolToUse)
        {
            mWorkQueue = new Queue<T>();
            mCallback = pCallback;
            mWorkPending = false;
            mCallbackCol = pCallbackCol;
            mStepTotal = pStepTotal;

            // Only one of the two callbacks is set, and it decides which run method the pool
            // executes.
            if (mCallbackCol != null)
            {
                mDoWorkDel = DoWorkCol;
            }
            else
            {
                mDoWorkDel = DoWork;
            }

            mThreadPool = pThreadPoolToUse;
        }

        public void QueueWork(T pObject)
        {
            lock (mWorkQueue)
            {
                if (!mIsSingleDepth || mWorkQueue.Count < 1)
                {
                    mWorkQueue.Enqueue(pObject);
                }
                // mWorkPending stops a second run from being scheduled while one is queued or
                // running, which keeps callbacks from overlapping and keeps queue order.
                if (!mWorkPending)
                {
                    mWorkPending = true;
                    ThreadPool.QueueUserWorkItem(mDoWorkDel);
                }
            }
        }

        protected void DoWorkCol(object pState)
        {
            try
            {
                T[] toProcess = null;
                lock (mWorkQueue)
                {
                    // With 7 items and mStepTotal 3, successive runs take 3, 3 and 1; an empty
                    // queue gives an empty array, which is still passed to the callback.
                    if (mWorkQueue.Count > mStepTotal)
                        toProcess = new T[mStepTotal];
                    else
                        toProcess = new T[mWorkQueue.Count];

                    int stepCount = toProcess.Length;
                    for (int i = 0; i < stepCount; ++i)
                    {
                        toProcess[i] = mWorkQueue.Dequeue();
                    }
                }

                try
                {
                    // The callback runs outside the lock, so QueueWork is not blocked while a
                    // batch is processed.
                    mCallbackCol(toProcess);
                }
                finally
                {
                    // keep processing all message in the queue until empty
                    //
                    lock (mWorkQueue)
                    {
                        // This runs in finally, so a throwing callback still lets the rest of the
                        // queue proceed; the exception then reaches the outer catch and is only
                        // logged.
                        if (mWorkQueue.Count > 0)
                        {
                            mWorkPending = true;
                            ThreadPool.QueueUserWorkItem(mDoWorkDel);
                        }
                        else
                        {
                            mWorkPending = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLog.Error("DoWorkCol() exception", ex);
            }
        }

        protected void DoWork(object pState)
        {
            try
            {
                T work;
                lock(mWorkQueue)
                {
                    // Clear may have emptied the queue after this run was scheduled.
                    if (mWorkQueue.Count == 0)
                    {
                        mWorkPending = false;
                        return;
                    }
                    work = mWorkQueue.Dequeue();
                }

                try
                {
                    // One dequeued item per run is passed to the callback, again outside the lock.
                    mCallback(work);
                }
                finally
                {
                    // keep processing all message in the queue until empty
                    //
                    lock(mWorkQueue)
                    {
                        if (mWorkQueue.Count > 0)
                        {
                            mWorkPending = true;
                            ThreadPool.QueueUserWorkItem(mDoWorkDel);
                        }
                        else
                        {
                            mWorkPending = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cLog.Error("DoWork() exception", ex);
            }
        }

        /// <summary>
        /// Virtual so the subclass can pick the pool's Secured variant; this class uses Unsecured
        /// for every scheduling call.
        /// </summary>
        protected virtual IThreadPool ThreadPool
        {
            get
            {
                return ConfiguredThreadPool.Unsecured;
            }
        }

        protected IThreadPool ConfiguredThreadPool
        {
            get
            {
                return mThreadPool;
            }
        }


        /// <summary>
        /// Drops waiting items. A callback already running finishes its current item or batch.
        /// mWorkPending stays, so a run already scheduled or running is not joined by another.
        /// </summary>
        public void Clear()
        {
            lock (mWorkQueue)
            {
                mWorkQueue.Clear();
            }
        }

        #region Data Members
        private static readonly ILog cLog = LogFactory.GetLogger(typeof(QueuedAsyncWorkDispatcher<T>));

        private Queue<T> mWorkQueue;
        private WaitCallback mCallback;
        private WaitCallbackCol mCallbackCol;
        private bool mWorkPending;
        private int mStepTotal;
        /// <summary>
        /// Fully qualified to tell the pool's callback type apart from the nested WaitCallback; it
        /// points at DoWork or DoWorkCol.
        /// </summary>
        private System.Threading.WaitCallback mDoWorkDel;
        private IThreadPool mThreadPool;
        private bool mIsSingleDepth;
        #endregion
    }

    public class SecuredQueuedAsyncWorkDispatcher<T> : QueuedAsyncWorkDispatcher<T> where T : class
    {
        public SecuredQueuedAsyncWorkDispatcher(WaitCallback pCallback, IThreadPool pThreadPoolToUse)
            : base(pCallback, pThreadPoolToUse)
        {}

        public SecuredQueuedAsyncWorkDispatcher(WaitCallback pCallback, IThreadPool pThreadPoolToUse, bool pSingleDepth)
            : base(pCallback, pThreadPoolToUse, pSingleDepth)
        { }

        public SecuredQueuedAsyncWorkDispatcher(WaitCallbackCol pCallbackCol, int pStepTotal, IThreadPool pThreadPoolToUse)
            : base(pCallbackCol, pStepTotal, pThreadPoolToUse)
        {}


        /// <summary>
        /// This override is the only difference in the subclass: scheduling goes through the
        /// configured pool's Secured variant.
        /// </summary>
        protected override IThreadPool ThreadPool
        {
            get
            {
                return ConfiguredThreadPool.Secured;
            }
        }
    }
}
