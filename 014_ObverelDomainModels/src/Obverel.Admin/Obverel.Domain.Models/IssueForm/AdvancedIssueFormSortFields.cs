/*
 * Fields by which advanced issue forms can be sorted.
 */
namespace Obverel.Domain.Models.IssueForm;

public enum AdvancedIssueFormSortFields
{
    Id,
    Name,
    Active
}
