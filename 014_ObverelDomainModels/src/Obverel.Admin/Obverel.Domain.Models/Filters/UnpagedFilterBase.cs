/*
 * Holds sorting for filters: Sort pairs an enum field with a direction, and UnpagedFilterBase
 * keeps a collection of sorts plus a shortcut for a single sort.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Filters;

public enum SortDirection
{
    Ascending,
    Descending
}

public class Sort<TSortFields> where TSortFields : Enum
{
    public TSortFields Field { get; set; }
    public SortDirection Direction { get; set; }
    public Sort() { }
    public Sort(TSortFields field, SortDirection direction = SortDirection.Ascending)
    {
        this.Field = field;
        this.Direction = direction;
    }
    /// <summary>
    /// Assigning a bare enum member where a Sort is expected gives an ascending sort on that
    /// member.
    /// </summary>
    public static implicit operator Sort<TSortFields>(TSortFields field){
        return new Sort<TSortFields>(field, SortDirection.Ascending);
    }
}

public abstract class UnpagedFilterBase<TSortFields> where TSortFields : Enum
{
    /// <summary>
    /// Convenience property for callers who only need to specify a single sort
    /// </summary>
    public Sort<TSortFields> Sort
    {
        // Returns null when Sorts is null or empty; otherwise returns the first sort in
        // enumeration order.
        get => Sorts?.FirstOrDefault();
        // Replaces every existing sort with a one-item list.
        set => Sorts = new List<Sort<TSortFields>> { value };
    }

    public ICollection<Sort<TSortFields>> Sorts { get; set; }

    protected UnpagedFilterBase()
    {
    }

    protected UnpagedFilterBase(FilterBase<TSortFields> filter)
    {
        // Copies each sort into a new instance, so later changes to the source's sorts do not
        // reach the copy; a null list stays null.
        Sorts = filter.Sorts?
            .Select(s => new Sort<TSortFields>(s.Field, s.Direction))
            .ToList();
    }
}
