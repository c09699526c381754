/*
 * Drives QueuedAsyncWorkDispatcher through a fake pool that stores callbacks instead of running
 * them, so each test decides when queued work runs and can count the callbacks. The tests cover
 * queued order, batches capped at a size, single-depth mode dropping items queued while one waits,
 * and Clear. Clear drops waiting items while an already scheduled callback survives and copes with
 * an empty queue. A last test checks which pool variant each dispatcher kind asks for.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Common.Threading;
using Xunit;

namespace Common.Tests
{
    public class QueuedAsyncWorkDispatcherTests
    {
        /// <summary>
        /// Records the callbacks instead of running them, so the test runs them in a fixed order.
        /// </summary>
        private class RecordingThreadPool : IThreadPool
        {
            public Queue<WaitCallback> Callbacks = new Queue<WaitCallback>();
            /// <summary>
            /// Records whether Secured or Unsecured was read last; both return this same pool, so
            /// callbacks still land in Callbacks.
            /// </summary>
            public String Asked;

            public bool QueueUserWorkItem(WaitCallback pCallback)
            {
                Callbacks.Enqueue(pCallback);
                return true;
            }

            public IThreadPool Secured
            {
                get
                {
                    Asked = "Secured";
                    return this;
                }
            }

            public IThreadPool Unsecured
            {
                get
                {
                    Asked = "Unsecured";
                    return this;
                }
            }

            public Int32 RunAll()
            {
                Int32 runs = 0;
                while (Callbacks.Count > 0)
                {
                    // Callbacks run on the test's thread with a null state, and the loop rechecks
                    // Count, so a callback that queues more work is run too.
                    Callbacks.Dequeue()(null);
                    ++runs;
                }
                return runs;
            }
        }

        [Fact]
        public void ItemsRunInQueuedOrderOneCallbackEach()
        {
            RecordingThreadPool pool = new RecordingThreadPool();
            List<String> done = new List<String>();
            QueuedAsyncWorkDispatcher<String> dispatcher = new QueuedAsyncWorkDispatcher<String>(done.Add, pool);

            dispatcher.QueueWork("a");
            dispatcher.QueueWork("b");
            dispatcher.QueueWork("c");

            Assert.Equal(3, pool.RunAll());
            Assert.Equal(new[] { "a", "b", "c" }, done);
        }

        [Fact]
        public void BatchModePassesAtMostTheStepPerRun()
        {
            RecordingThreadPool pool = new RecordingThreadPool();
            List<Int32> batches = new List<Int32>();
            // The second argument, 100, caps each batch; 250 queued items reach the handler as
            // arrays of 100, 100 and 50.
            QueuedAsyncWorkDispatcher<String> dispatcher = new QueuedAsyncWorkDispatcher<String>(pBatch => batches.Add(pBatch.Length), 100, pool);

            for (Int32 i = 0; i < 250; ++i)
            {
                dispatcher.QueueWork(i.ToString());
            }
            pool.RunAll();

            Assert.Equal(new[] { 100, 100, 50 }, batches);
        }

        [Fact]
        public void SingleDepthDropsItemsQueuedWhileOneWaits()
        {
            RecordingThreadPool pool = new RecordingThreadPool();
            List<String> done = new List<String>();
            // true selects single depth: while "a" waits to run, "b" is dropped instead of queued
            // behind it.
            QueuedAsyncWorkDispatcher<String> dispatcher = new QueuedAsyncWorkDispatcher<String>(done.Add, pool, true);

            dispatcher.QueueWork("a");
            dispatcher.QueueWork("b");
            pool.RunAll();

            Assert.Equal(new[] { "a" }, done);
        }

        [Fact]
        public void ClearDropsWaitingItems()
        {
            RecordingThreadPool pool = new RecordingThreadPool();
            List<String> done = new List<String>();
            QueuedAsyncWorkDispatcher<String> dispatcher = new QueuedAsyncWorkDispatcher<String>(done.Add, pool);

            dispatcher.QueueWork("a");
            dispatcher.QueueWork("b");
            dispatcher.Clear();
            dispatcher.QueueWork("c");
            pool.RunAll();

            Assert.Equal(new[] { "c" }, done);
        }

        [Fact]
        public void ClearKeepsOneScheduledRunAndItCopesWithAnEmptyQueue()
        {
            RecordingThreadPool pool = new RecordingThreadPool();
            List<String> done = new List<String>();
            QueuedAsyncWorkDispatcher<String> dispatcher = new QueuedAsyncWorkDispatcher<String>(done.Add, pool);

            dispatcher.QueueWork("a");
            dispatcher.Clear();
            dispatcher.QueueWork("b");
            // Clear leaves the callback scheduled for "a" in the pool, and "b" schedules no other,
            // so one callback runs and it handles "b".
            Assert.Equal(1, pool.RunAll());

            dispatcher.QueueWork("c");
            dispatcher.Clear();
            // This callback finds the queue emptied by Clear and does nothing, yet "d" is still
            // dispatched afterwards, so the dispatcher can schedule again after the empty run.
            pool.RunAll();
            dispatcher.QueueWork("d");
            pool.RunAll();

            Assert.Equal(new[] { "b", "d" }, done);
        }

        [Fact]
        public void SecuredDispatcherQueuesOnSecuredPool()
        {
            RecordingThreadPool pool = new RecordingThreadPool();
            new QueuedAsyncWorkDispatcher<String>(pItem => { }, pool).QueueWork("a");
            // The plain dispatcher reads the pool's Unsecured variant, and the secured subclass
            // reads Secured, before queuing.
            Assert.Equal("Unsecured", pool.Asked);

            new SecuredQueuedAsyncWorkDispatcher<String>(pItem => { }, pool).QueueWork("a");
            Assert.Equal("Secured", pool.Asked);
        }
    }
}
