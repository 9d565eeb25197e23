/*
 * Lists the two keys that area presentation results can be sorted by.
 */
namespace Obverel.Domain.Models.AdminAuditing;

public enum AreaPresentationSortOptions
{
    Id,
    PresentationName
}
