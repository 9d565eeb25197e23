/*
 * Criteria for searching audit records by initiating user, table, field, change type, date, or old
 * or new value, with AuditSortOptions as sort keys; every criterion except ChangeTypeId is
 * declared nullable.
 */
namespace Obverel.Domain.Models.AdminAuditing;

using Filters.FieldFilters;
using Filters;

public class AuditFilter : FilterBase<AuditSortOptions>
{
    public StringFilter? InitiatingUserId { get; set; }
    
    public IntFilter? TableId { get; set; }

    public IntFilter? FieldId { get; set; }

    public IntFilter ChangeTypeId { get; set; }

    public DateFilter? AuditDate { get; set; }

    public StringFilter? OldValue { get; set; }
    public StringFilter? NewValue { get; set; }
}
