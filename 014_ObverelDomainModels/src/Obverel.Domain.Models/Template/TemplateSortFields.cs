/*
 * Fields by which templates can be sorted, numbered from 0.
 */
namespace Obverel.Domain.Models.Template;

public enum TemplateSortFields
{
    Iid,
    Id,
    PrimaryOrganizationId,
    DisplayName
}
