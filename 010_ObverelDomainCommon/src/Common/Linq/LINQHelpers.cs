/*
 * Rewrites a predicate over one type into the same predicate over another type. For example, x =>
 * x.Age > 3 on a source class becomes x => x.Age > 3 on a destination class with a same-named
 * member. Convert supplies the delegate types, ConvertExpression swaps the lambda's parameters,
 * and TypeConversionVisitor rebinds member accesses in the body by name.
 */
using System.Linq.Expressions;
using Obverel.Domain.Common.Linq;

namespace Obverel.Domain.Common.Linq;

public static class LINQHelpers
{
    private static Expression<TDestination> ConvertExpression<TSource, TDestination>(Expression<TSource> source)
        where TSource : class
        where TDestination : class
    {
        // For the only caller, Convert, the arrays are [TSource, bool] and [TDestination, bool],
        // so the length check never fails on that path.
        Type[] sourceGenericArguments = source.Type.GetGenericArguments();
        Type[] destinationGenericArguments = typeof(TDestination).GetGenericArguments();

        if (sourceGenericArguments.Length != destinationGenericArguments.Length)
        {
            throw new NotSupportedException("Incompatible lambda function-type signatures");
        }

        // Maps each differing type argument, here TSource to TDestination. When the two types are
        // equal the map is empty and no parameter is replaced.
        Dictionary<Type, Type> genericParameterMap = [];

        for (int index = 0; index < sourceGenericArguments.Length; index++)
        {
            if (sourceGenericArguments[index] != destinationGenericArguments[index])
            {
                genericParameterMap[sourceGenericArguments[index]] = destinationGenericArguments[index];
            }
        }

        Dictionary<Expression, Expression> parameterMap = [];
        ParameterExpression[] destinationParameters = new ParameterExpression[source.Parameters.Count];
        for (int index = 0; index < destinationParameters.Length; index++)
        {
            // A parameter whose type is mapped gets a new parameter of the destination type with
            // the same name. The old-to-new pair is recorded so the visitor can substitute every
            // use of it in the body.
            if (genericParameterMap.TryGetValue(source.Parameters[index].Type, out Type? newType))
            {
                ParameterExpression parameter = Expression.Parameter(newType, source.Parameters[index].Name);
                destinationParameters[index] = parameter;
                parameterMap[source.Parameters[index]] = parameter;
            }
            else
            {
                destinationParameters[index] = source.Parameters[index];
            }
        }

        // Expression.Lambda checks that the rewritten body and parameters fit TDestination and
        // throws if they do not.
        return Expression.Lambda<TDestination>(new TypeConversionVisitor(parameterMap).Visit(source.Body), destinationParameters);
    }

    public static Expression<Func<TDestination, bool>> Convert<TSource, TDestination>(this Expression<Func<TSource, bool>> source) =>
        ConvertExpression<Func<TSource, bool>, Func<TDestination, bool>>(source);
}
