/*
 * Lists the two keys that field presentation results can be sorted by.
 */
namespace Obverel.Domain.Models.AdminAuditing;

public enum FieldPresentationSortOptions
{
    TableId,
    PresentationName
}
