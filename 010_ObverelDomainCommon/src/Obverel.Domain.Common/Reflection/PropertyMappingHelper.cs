/*
 * Builds and caches, per type, a dictionary from property name to a compiled delegate that sets
 * that property on an object passed as object. GetPropertyMutatorDelegatesForType keeps the
 * properties that have a public setter and hands each setter to GeneratePropertyMutator, which
 * compiles an expression tree; the cache then serves later requests for the same type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Obverel.Domain.Common.Globals;

namespace Obverel.Domain.Common.Reflection
{
    public static class PropertyMappingHelper
    {
        /// <summary>
        /// Keyed by type only, so the binding flags of the first request for a type decide the
        /// cached set, and flags passed on later requests for that type are not applied.
        /// </summary>
        public static readonly ConcurrentDictionary<Type, IReadOnlyDictionary<string, Action<object, object>>> TypePropertyMutatorDelegates =
            new ConcurrentDictionary<Type, IReadOnlyDictionary<string, Action<object, object>>>();

        public static IReadOnlyDictionary<string, Action<object, object>> GetPropertyMutatorDelegatesForType
        (
            Type targetType,
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public
        )
        {
            // GetSetMethod with no arguments returns only a public setter, so properties whose
            // setter is non-public or absent are left out of the dictionary.
            return TypePropertyMutatorDelegates.GetOrAdd(targetType, type =>
                type
                    .GetProperties(bindingFlags)
                    .Select(property => new { Property = property, SetMethod = property.GetSetMethod() })
                    .Where(property => property.SetMethod != null)
                    .ToDictionary(property => property.Property.Name, property => GeneratePropertyMutator(property.SetMethod))
            );
        }

        static private Action<object, object> GeneratePropertyMutator(MethodInfo methodInfo)
        {
            Action<object, object> propertyMutator = null;

            if (methodInfo != null && methodInfo.DeclaringType != null)
            {
                var propertyObjectParameter = Expression.Parameter(Globals.Globals.TypeForObject, "propertyObject");
                var propertyValueParameter = Expression.Parameter(Globals.Globals.TypeForObject);

                // The compiled lambda is (propertyObject, value) =>
                // ((DeclaringType)propertyObject).setter((ParameterType)value); the second Convert
                // unboxes value types, so passing null for an int property throws when the
                // delegate runs.
                propertyMutator =
                    Expression
                        .Lambda<Action<object, object>>
                        (
                            Expression.Call
                            (
                                Expression.Convert(propertyObjectParameter, methodInfo.DeclaringType),
                                methodInfo,
                                Expression.Convert(propertyValueParameter, methodInfo.GetParameters()[0].ParameterType)
                            ),
                            propertyObjectParameter,
                            propertyValueParameter
                        )
                        .Compile();
            }

            return propertyMutator;
        }
    }
}
