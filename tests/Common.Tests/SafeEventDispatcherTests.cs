/*
 * Checks SafeEventDispatcher over multicast delegates of several shapes. When failures are
 * swallowed, every handler runs past a throwing one. Otherwise every handler still runs and the
 * failures come back together in one MulticastEventDispatchException. Fire also works for zero and
 * three parameters and for a method with a wider parameter type, and it does nothing for a null
 * delegate.
 */
using System;
using System.Collections.Generic;

using Common.Exceptions;
using Common.Utility;
using Xunit;

namespace Common.Tests
{
    public class SafeEventDispatcherTests
    {
        /// <summary>
        /// Chains three handlers; the middle one records itself and then throws pFailure, which
        /// shows whether the last one still runs.
        /// </summary>
        private static Action<String> ThreeHandlersMiddleThrows(List<String> pRan, Exception pFailure)
        {
            Action<String> handlers = pArg => pRan.Add("first " + pArg);
            handlers += pArg => { pRan.Add("middle " + pArg); throw pFailure; };
            handlers += pArg => pRan.Add("last " + pArg);
            return handlers;
        }

        [Fact]
        public void SwallowingDispatchRunsEveryHandler()
        {
            List<String> ran = new List<String>();
            SafeEventDispatcher<Action<String>> dispatcher = new SafeEventDispatcher<Action<String>>(ThreeHandlersMiddleThrows(ran, new InvalidOperationException()), true);

            dispatcher.Fire("x");

            Assert.Equal(new[] { "first x", "middle x", "last x" }, ran);
        }

        [Fact]
        public void NonSwallowingDispatchThrowsEachFailureAfterEveryHandler()
        {
            List<String> ran = new List<String>();
            InvalidOperationException failure = new InvalidOperationException();
            SafeEventDispatcher<Action<String>> dispatcher = new SafeEventDispatcher<Action<String>>(ThreeHandlersMiddleThrows(ran, failure), false);

            MulticastEventDispatchException thrown = Assert.Throws<MulticastEventDispatchException>(() => dispatcher.Fire("y"));

            Assert.Equal(3, ran.Count);
            // Only the middle handler threw, so Exceptions holds exactly that one exception
            // object.
            Assert.Same(failure, Assert.Single(thrown.Exceptions));
        }

        [Fact]
        public void DelegatesOfNoAndThreeParametersDispatch()
        {
            List<String> ran = new List<String>();
            new SafeEventDispatcher<Action>(() => ran.Add("none")).Fire();
            // The char 'c' is passed for the Object parameter; 1 + "b" gives "1b", and adding 'c'
            // gives "1bc".
            new SafeEventDispatcher<Action<Int32, String, Object>>((pA, pB, pC) => ran.Add(pA + pB + pC)).Fire(1, "b", 'c');

            Assert.Equal(new[] { "none", "1bc" }, ran);
        }

        [Fact]
        public void HandlerTakingBaseParameterTypesDispatches()
        {
            List<Object> seen = new List<Object>();
            Uri notice = new Uri("http://127.0.0.1/");
            // seen.Add takes Object but converts to Action<Uri>, so the target method's parameter
            // type is wider than the delegate's.
            new SafeEventDispatcher<Action<Uri>>(new Action<Uri>(seen.Add)).Fire(notice);

            Assert.Same(notice, Assert.Single(seen));
        }

        [Fact]
        public void NullEventDelegateDoesNothing()
        {
            new SafeEventDispatcher<Action<Int64>>(null, false).Fire(1);
        }
    }
}
