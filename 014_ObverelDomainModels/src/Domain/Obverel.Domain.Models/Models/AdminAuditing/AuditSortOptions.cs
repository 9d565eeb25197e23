/*
 * Lists the five keys that audit record searches can be sorted by.
 */
namespace Obverel.Domain.Models.AdminAuditing;

public enum AuditSortOptions
{
    AuditDate,
    ChangeTypeDescription,
    RowKey,
    AreaChanged,
    ItemCHanged
}
