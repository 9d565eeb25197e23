using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Common.ExtensionMethods;

public static class EnumerableExtensions
{
    /// <summary>
    /// Projects each element through an asynchronous selector, one after the other, keeping their order.
    /// </summary>
    public static async Task<IEnumerable<TResult>> SelectAsync<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
    {
        var results = new List<TResult>();
        foreach (var item in source)
        {
            results.Add(await selector(item));
        }

        return results;
    }
}
