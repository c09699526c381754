/*
 * Pulls reflection members out of lambda expressions such as () => obj.Name or x => x.Name by
 * reading the expression tree's body, without compiling or running it. Each getter needs a
 * MemberExpression body: any other body makes the as-cast yield null and the Member access throw,
 * and a member of the wrong kind gives null.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Common.Reflection
{
    public static class MemberInfoGetter
    {
        public static PropertyInfo GetProperty<T>(Expression<Func<T>> pExpr)
        {
            return (pExpr.Body as MemberExpression).Member as PropertyInfo;
        }

        public static PropertyInfo GetProperty(Expression<Action> pExpr)
        {
            return (pExpr.Body as MemberExpression).Member as PropertyInfo;
        }

        public static PropertyInfo GetProperty<TClass, TProperty>(Expression<Func<TClass, TProperty>> pExr)
        {
            return (pExr.Body as MemberExpression).Member as PropertyInfo;
        }

        /// <summary>
        /// A method-call body such as () =&gt; obj.Run() returns the called method, with the
        /// overload and generic arguments as bound in the expression.
        /// </summary>
        public static MethodInfo GetMethod(Expression<Action> pExpr)
        {
            MethodCallExpression call = pExpr.Body as MethodCallExpression;
            if (call != null)
            {
                return call.Method;
            }
            return (pExpr.Body as MemberExpression).Member as MethodInfo;
        }

        public static FieldInfo GetField<T>(Expression<Func<T>> pExpr)
        {
            return (pExpr.Body as MemberExpression).Member as FieldInfo;
        }
    }
}
