/*
 * One page of items paired with the total count across all pages. The count is stored exactly as
 * given and is not compared with Items.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models;

public class Paged<T>
{
    public Paged(int totalItems)
    {
        TotalItems = totalItems;
        Items = new List<T>();
    }

    public Paged(int totalItems, IList<T> items) : this(totalItems)
    {
        Items = items;
    }

    public Paged(int totalItems, params T[] items) : this(totalItems)
    {
        Items = items;
    }

    public int TotalItems { get; }

    public IList<T> Items { get; }
}
