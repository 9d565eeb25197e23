/*
 * Three members, with Iid at 0, Name at 1 and IsPrivate at 2, and Iid is the default.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs
{
    public enum IssueUdfDefinitionSortOptionsDTO
    {
        Iid,
        Name,
        IsPrivate,
    }
}
