/*
 * Invokes each handler of a multicast delegate separately, so a throwing handler does not stop the
 * rest. Two dynamic methods are built for each delegate type T and kept in static fields. The
 * first is an interceptor that Fire binds to the dispatcher as a T; it forwards its arguments to
 * the Dispatch overload with the matching parameter count. The second is a wrapper that calls
 * Invoke on one handler. Dispatch walks the invocation list through the wrapper and passes
 * failures to HandleException, which logs them and, unless they are swallowed, gathers them into
 * one exception thrown after every handler has run.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

using Common.Exceptions;
using Common.Logging;

namespace Common.Utility
{
    /// <summary>
    /// encapsulates a mechanism for safely invoking multicast event delegates. Each known event delegate that is registered by the 
    /// client will be invoked such that a failure of any one will not affect a failure within any other client.
    /// 
    /// Recommended practice is that any event declaration should be encapsulated in a typed subclass of SafeEventDispatcher.
    /// 
    /// Usually these subclasses will be minimal, exposing a property that simply returns the result of the Fire() method.
    /// </summary>
    /// <typeparam name="T">Type of event delegate to be dispatched by this class.</typeparam>
    public class SafeEventDispatcher<T>
    {
        /// <summary>
        /// Stores the delegate as given; delegates are immutable, so handlers added to the source
        /// event later are not seen by this dispatcher. The wrapper is built only from the first
        /// non-null delegate seen for this T, under a double-checked lock.
        /// </summary>
        public SafeEventDispatcher(T pEventDelegate, bool pLogAndSwallowException)
        {
            mEventDelegate = pEventDelegate;
            mLogAndSwallowException = pLogAndSwallowException;

            if (sWrapperDel == null && pEventDelegate != null)
            {
                // typeof(T) is distinct per instance, but its method types are all the same. 
                // It is possible to sustain multiple delegates of differing types; but only one version of the Dispatch will be written per instance.
                // As a result, if two dispatchers deal with utterly different typeT's, then we will have to figure that with an 
                // exception as the method will be wrong.
                // Enhancement could be made by caching based on the method type (this is what the reflection does) and managing a faster hash.
                // Note: This is the only place where sWrapperDel is setup and it has to be protected.
                lock (sWrapperDelLock)
                {
                    if (sWrapperDel == null)
                    {
                        Interlocked.Exchange(ref sWrapperDel, GenerateWrapperDelegate(pEventDelegate));
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to logging and swallowing handler exceptions, so a failing handler does not
        /// make the fired call throw.
        /// </summary>
        public SafeEventDispatcher(T pEventDelegate) :
            this(pEventDelegate, true)
        {
        }

        /// <summary>
        /// Runs once per closed T, from the static initializer of sEventInterceptorMethod. The
        /// method it builds takes the dispatcher as its first argument, mirrors the remaining
        /// arguments and return type of T.Invoke, and forwards them to the matching Dispatch
        /// overload; for EventHandler that is (dispatcher, object, EventArgs) calling
        /// Dispatch&lt;object, EventArgs&gt;.
        /// </summary>
        protected static DynamicMethod GenerateEventMethod()
        {
            MethodInfo invokeMethodInfo = typeof(T).GetMethod("Invoke", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            ParameterInfo[] invokeParameters = invokeMethodInfo.GetParameters();
            Type[] parameters = new Type[invokeParameters.Length];
            int pi = 0;
            foreach (ParameterInfo p in invokeParameters)
            {
                parameters[pi] = p.ParameterType;
                ++pi;
            }

            MethodInfo mi = null;
            // The trailing * matches by prefix, so the exact Name check below is what limits the
            // choice to Dispatch; overloads are told apart by parameter count alone.
            MemberInfo[] mis = typeof(SafeEventDispatcher<T>).GetMember("Dispatch*", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
            foreach (MethodInfo mii in mis)
            {
                if (mii.Name.Equals("Dispatch") && mii.GetParameters().Length == parameters.Length)
                {
                    if (mii.IsGenericMethod)
                    {
                        Type[] genericArguments = mii.GetGenericArguments();
                        // Passing the definition's own generic parameters as the argument types
                        // finds that open overload, which MakeGenericMethod then closes over T's
                        // parameter types.
                        mi = typeof(SafeEventDispatcher<T>).GetMethod("Dispatch", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, genericArguments, null);
                        mi = mi.MakeGenericMethod(parameters);
                        break;
                    }

                    // A T with no parameters falls through to the non-generic Dispatch().
                    mi = typeof(SafeEventDispatcher<T>).GetMethod("Dispatch", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                    break;
                }
            }

            Type[] dynamicMethodParameters = new Type[parameters.Length + 1];
            dynamicMethodParameters[0] = typeof(SafeEventDispatcher<T>);
            pi = 1;
            foreach (Type pt in parameters)
            {
                dynamicMethodParameters[pi] = pt;
                ++pi;
            }

            // Making SafeEventDispatcher<T> the owner and skipping visibility checks lets the
            // emitted body call the protected Dispatch overloads.
            DynamicMethod dm = new DynamicMethod(typeof(T).FullName, invokeMethodInfo.ReturnType, dynamicMethodParameters, typeof(SafeEventDispatcher<T>), true);
            ILGenerator ilGen = dm.GetILGenerator();
            ilGen.Emit(OpCodes.Ldarg_0);

            pi = 1;
            foreach (ParameterInfo p in invokeParameters)
            {
                ilGen.Emit(OpCodes.Ldarg_S, pi);
                ++pi;
            }
            // The Dispatch overloads are virtual, so callvirt is emitted and a subclass override
            // of Dispatch runs in place of this class's version.
            if (mi.IsAbstract || mi.IsVirtual)
            {
                ilGen.Emit(OpCodes.Callvirt, mi);
            }
            else
            {
                ilGen.Emit(OpCodes.Call, mi);
            }
            ilGen.Emit(OpCodes.Ret);

            return dm;
        }

        /// <summary>
        /// Builds the per-T wrapper that calls Invoke on one handler. Its parameters are a Delegate
        /// followed by T's parameters, and its type is the ParameterizedDelegate generic with that
        /// many type arguments. For EventHandler this is ParameterizedDelegate&lt;Delegate, object,
        /// EventArgs&gt;, the exact type that Dispatch&lt;P1, P2&gt; casts sWrapperDel to.
        /// </summary>
        protected Delegate GenerateWrapperDelegate(T pDelegate)
        {
            Delegate del = pDelegate as Delegate;
            ParameterInfo[] parms = typeof(T).GetMethod("Invoke").GetParameters();
            Type[] parameters = new Type[parms.Length];
            int pi = 0;
            foreach (ParameterInfo p in parms)
            {
                parameters[pi] = p.ParameterType;
                ++pi;
            }

            MethodInfo dynamicInvocationMethod = typeof (T).GetMethod("Invoke", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, parameters, null);
            Type[] dynamicMethodParameters = new Type[parameters.Length + 1];
            // Typing the first argument as Delegate lets one wrapper serve every handler in an
            // invocation list.
            dynamicMethodParameters[0] = typeof(Delegate);
            pi = 1;
            foreach (Type pt in parameters)
            {
                dynamicMethodParameters[pi] = pt;
                ++pi;
            }

            DynamicMethod dm = new DynamicMethod(typeof(T).FullName, del.Method.ReturnType, dynamicMethodParameters, this.GetType(), true);
            ILGenerator ilGen = dm.GetILGenerator();
            ilGen.Emit(OpCodes.Ldarg_0);

            pi = 1;
            foreach (ParameterInfo p in parms)
            {
                ilGen.Emit(OpCodes.Ldarg_S, pi);
                ++pi;
            }
            // Each call receives a single entry from the invocation list, so Invoke here runs only
            // that one handler.
            if (dynamicInvocationMethod.IsAbstract || dynamicInvocationMethod.IsVirtual)
            {
                ilGen.Emit(OpCodes.Callvirt, dynamicInvocationMethod);
            }
            else
            {
                ilGen.Emit(OpCodes.Call, dynamicInvocationMethod);
            }
            ilGen.Emit(OpCodes.Ret);

            String delegateName = typeof (ParameterizedDelegate<>).FullName;
            // Keeps the name up to and including the backtick and appends the arity, so two event
            // parameters give ParameterizedDelegate`3, qualified with the same assembly, which
            // Type.GetType then loads as an open generic.
            delegateName = delegateName.Substring(0, delegateName.LastIndexOf('`') + 1) + (parms.Length+1).ToString() + "," + typeof(ParameterizedDelegate<>).Assembly.FullName;

            Type delType = Type.GetType(delegateName);
            Type realDelType = delType.MakeGenericType(dynamicMethodParameters);
            return dm.CreateDelegate(realDelType);
        }

        /// <summary>
        /// Returns a T bound to this dispatcher through the interceptor method; it is created on
        /// first read and cached per instance, and invoking it reaches Dispatch with the event
        /// arguments.
        /// </summary>
        public virtual T Fire
        {
            get
            {
                if (mEventInterceptorDelegate == null && sEventInterceptorMethod != null)
                {
                    mEventInterceptorDelegate = (T) (Object) sEventInterceptorMethod.CreateDelegate(typeof (T), this);
                }
                return mEventInterceptorDelegate;
            }
        }

        protected virtual void Dispatch()
        {
            // A null delegate fails the cast, so firing a dispatcher built with no handlers does
            // nothing.
            MulticastDelegate multicastDelegate = mEventDelegate as MulticastDelegate;
            if (multicastDelegate != null)
            {
                MulticastEventDispatchException eventEx = null;
                // Handlers run in invocation-list order; the wrapper cast succeeds because
                // sWrapperDel was built for this T's parameter list when a non-null delegate was
                // first stored.
                Delegate[] ds = multicastDelegate.GetInvocationList();
                ParameterizedDelegate<Delegate> wrapper = sWrapperDel as ParameterizedDelegate<Delegate>;

                foreach (Delegate del in ds)
                {
                    try
                    {
                        wrapper(del);
                    }
                    catch (Exception ex)
                    {
                        eventEx = HandleException(eventEx, ex, del);
                    }
                }

                // Collected failures are thrown only after every handler has been called; when
                // exceptions are swallowed, eventEx stays null.
                if (eventEx != null)
                {
                    throw eventEx;
                }
            }
        }

        /// <summary>
        /// Same pattern as Dispatch(), for delegates with one to five parameters;
        /// GenerateEventMethod picks the overload once per T.
        /// </summary>
        protected virtual void Dispatch<P1>(P1 pParm1)
        {
            MulticastDelegate multicastDelegate = mEventDelegate as MulticastDelegate;
            if (multicastDelegate != null)
            {
                MulticastEventDispatchException eventEx = null;
                Delegate[] ds = multicastDelegate.GetInvocationList();
                ParameterizedDelegate<Delegate, P1> wrapper = sWrapperDel as ParameterizedDelegate<Delegate, P1>;

                foreach (Delegate del in ds)
                {
                    try
                    {
                        wrapper(del, pParm1);
                    }
                    catch (Exception ex)
                    {
                        eventEx = HandleException(eventEx, ex, del);
                    }
                }

                if (eventEx != null)
                {
                    throw eventEx;
                }
            }
        }

        protected virtual void Dispatch<P1, P2>(P1 pParm1, P2 pParm2)
        {
            MulticastDelegate multicastDelegate = mEventDelegate as MulticastDelegate;
            if (multicastDelegate != null)
            {
                MulticastEventDispatchException eventEx = null;
                Delegate[] ds = multicastDelegate.GetInvocationList();
                ParameterizedDelegate<Delegate, P1, P2> wrapper = sWrapperDel as ParameterizedDelegate<Delegate, P1, P2>;

                foreach (Delegate del in ds)
                {
                    try
                    {
                        wrapper(del, pParm1, pParm2);
                    }
                    catch (Exception ex)
                    {
                        eventEx = HandleException(eventEx, ex, del);
                    }
                }

                if (eventEx != null)
                {
                    throw eventEx;
                }
            }
        }

        protected virtual void Dispatch<P1, P2, P3>(P1 pParm1, P2 pParm2, P3 pParm3)
        {
            MulticastDelegate multicastDelegate = mEventDelegate as MulticastDelegate;
            if (multicastDelegate != null)
            {
                MulticastEventDispatchException eventEx = null;
                Delegate[] ds = multicastDelegate.GetInvocationList();
                ParameterizedDelegate<Delegate, P1, P2, P3> wrapper = sWrapperDel as ParameterizedDelegate<Delegate, P1, P2, P3>;

                foreach (Delegate del in ds)
                {
                    try
                    {
                        wrapper(del, pParm1, pParm2, pParm3);
                    }
                    catch (Exception ex)
                    {
                        eventEx = HandleException(eventEx, ex, del);
                    }
                }

                if (eventEx != null)
                {
                    throw eventEx;
                }
            }
        }

        protected virtual void Dispatch<P1, P2, P3, P4>(P1 pParm1, P2 pParm2, P3 pParm3, P4 pParm4)
        {
            MulticastDelegate multicastDelegate = mEventDelegate as MulticastDelegate;
            if (multicastDelegate != null)
            {
                MulticastEventDispatchException eventEx = null;
                Delegate[] ds = multicastDelegate.GetInvocationList();
                ParameterizedDelegate<Delegate, P1, P2, P3, P4> wrapper = sWrapperDel as ParameterizedDelegate<Delegate, P1, P2, P3, P4>;

                foreach (Delegate del in ds)
                {
                    try
                    {
                        wrapper(del, pParm1, pParm2, pParm3, pParm4);
                    }
                    catch (Exception ex)
                    {
                        eventEx = HandleException(eventEx, ex, del);
                    }
                }

                if (eventEx != null)
                {
                    throw eventEx;
                }
            }
        }

        protected virtual void Dispatch<P1, P2, P3, P4, P5>(P1 pParm1, P2 pParm2, P3 pParm3, P4 pParm4, P5 pParm5)
        {
            MulticastDelegate multicastDelegate = mEventDelegate as MulticastDelegate;
            if (multicastDelegate != null)
            {
                MulticastEventDispatchException eventEx = null;
                Delegate[] ds = multicastDelegate.GetInvocationList();
                ParameterizedDelegate<Delegate, P1, P2, P3, P4, P5> wrapper = sWrapperDel as ParameterizedDelegate<Delegate, P1, P2, P3, P4, P5>;

                foreach (Delegate del in ds)
                {
                    try
                    {
                        wrapper(del, pParm1, pParm2, pParm3, pParm4, pParm5);
                    }
                    catch (Exception ex)
                    {
                        eventEx = HandleException(eventEx, ex, del);
                    }
                }

                if (eventEx != null)
                {
                    throw eventEx;
                }
            }
        }


        /// <summary>
        /// Logs each failure with the handler's target and method name. When exceptions are not
        /// swallowed, it creates the aggregate exception on the first failure, adds each exception
        /// to it and returns it, so the caller keeps accumulating; otherwise it returns pEventEx
        /// unchanged, which stays null.
        /// </summary>
        protected MulticastEventDispatchException HandleException(MulticastEventDispatchException pEventEx, Exception pEx, Delegate pHandler)
        {
            String message = String.Format("Fire() exception invoking {0}.{1} handler", pHandler.Target, pHandler.Method.Name);
            cLog.Error(message, pEx);

            if (!mLogAndSwallowException)
            {
                if (pEventEx == null)
                {
                    pEventEx = new MulticastEventDispatchException("Fire() exception");
                }
                pEventEx.Add(pEx);
            }

            return pEventEx;
        }

        #region Data Members
        private T mEventDelegate;
        private bool mLogAndSwallowException;

        private static readonly ILog cLog = LogFactory.GetLogger(typeof (SafeEventDispatcher<T>));

        /// <summary>
        /// Static in a generic class, so each closed T has its own wrapper and lock; it is set once
        /// and read by Dispatch without locking.
        /// </summary>
        private static Delegate sWrapperDel = null;
        private static object sWrapperDelLock = new object();

        /// <summary>
        /// Built when the closed type is first used and shared by all its instances; each instance
        /// turns it into its own bound delegate in Fire.
        /// </summary>
        private static DynamicMethod sEventInterceptorMethod = GenerateEventMethod();
        private T mEventInterceptorDelegate = default(T);
        #endregion
    }
}
