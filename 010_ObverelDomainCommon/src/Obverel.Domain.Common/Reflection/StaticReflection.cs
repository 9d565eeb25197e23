/*
 * Extracts the name of a property, field or method from a lambda such as x => x.Name, so callers
 * get the name as a string without a literal. The public overloads take Func<T, object> or
 * Action<T> lambdas, with extension forms that only let T be inferred from an instance. All of
 * them pass the lambda body to one private dispatcher, which unwraps a conversion node when
 * present.
 */
using System;
using System.Linq.Expressions;

namespace Obverel.Domain.Common.Reflection
{
    public static class StaticReflection
    {
        public static string GetMemberName<T>(this T instance, Expression<Func<T, object>> expression)
        {
            return GetMemberName<T>(expression);
        }

        public static string GetMemberName<T>(Expression<Func<T, object>> expression)
        {
            if(expression == null)
            {
                throw new ArgumentException("The expression cannot be null.");
            }

            return GetMemberName(expression.Body);
        }

        public static string GetMemberName<T>(this T instance, Expression<Action<T>> expression)
        {
            return GetMemberName<T>(expression);
        }

        public static string GetMemberName<T>(Expression<Action<T>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentException("The expression cannot be null.");
            }

            return GetMemberName(expression.Body);
        }

        /// <summary>
        /// For a chain such as x =&gt; x.Address.City the outermost member is read, giving City;
        /// other body shapes, such as a constant, throw.
        /// </summary>
        private static string GetMemberName(Expression expression)
        {
            if(expression == null)
            {
                throw new ArgumentException("The expression cannot be null.");
            }

            if(expression is MemberExpression)
            {
                return (expression as MemberExpression).Member.Name;
            }

            if(expression is MethodCallExpression)
            {
                return (expression as MethodCallExpression).Method.Name;
            }

            // A Func<T, object> over a value-type member has its body wrapped in a Convert node: x
            // => x.Age with an int Age gives Convert(x.Age), which this branch resolves to Age.
            if(expression is UnaryExpression)
            {
                // The cast gives the argument static type UnaryExpression, so overload resolution
                // picks the UnaryExpression overload rather than recursing into this method.
                return GetMemberName(expression as UnaryExpression);
            }

            throw new ArgumentException("An invalid expression was specified.");
        }

        private static string GetMemberName(UnaryExpression unaryExpression)
        {
            if(unaryExpression != null)
            {
                if (unaryExpression.Operand is MethodCallExpression) 
                {
                    return (unaryExpression.Operand as MethodCallExpression).Method.Name;
                }

                if(unaryExpression.Operand is MemberExpression) 
                {
                    return (unaryExpression.Operand as MemberExpression).Member.Name;
                }
            }

            // Unlike the dispatcher, a conversion around any other operand yields null here
            // instead of an exception.
            return null;
        }
    }
}
