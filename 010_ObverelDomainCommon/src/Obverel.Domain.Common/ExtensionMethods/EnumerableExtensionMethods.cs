/*
 * Splits a sequence into lazy chunks of a given size, and copies a sequence of objects into a
 * DataTable with one column per public property.
 */
using System.Data;

namespace Obverel.Domain.Common.ExtensionMethods;

public static class EnumerableExtensionMethods
{
    public static IEnumerable<IEnumerable<T>> ChunksOfSize<T>(this IEnumerable<T> source, int chunksize)
    {
        // Each pass builds on the previous Skip, so chunks stay lazy. Five items in chunks of 2
        // give sizes 2, 2 and 1.
        while (source.Any())
        {
            yield return source.Take(chunksize);
            source = source.Skip(chunksize);
        }
    }

    public static DataTable ConvertToDataTable<TSource>(this IEnumerable<TSource> source)
    {
        var properties = typeof(TSource).GetProperties();
        var table      = new DataTable();
        // Nullable property types become their underlying type, since DataColumn does not take
        // Nullable<T> as a column type.
        table.Columns.AddRange(properties.Select(p => new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToArray());
        foreach (var source1 in source)
        {
            table.Rows.Add(properties.Select(p => p.GetValue(source1, null)).ToArray());
        }

        return table;
    }
}
