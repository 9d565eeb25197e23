/*
 * Four rule-set names with implicit values 0 to 3, starting with AlwaysRequiredFields.
 */
namespace Obverel.Domain.Business.Issues.Create.Validators
{
    public enum CreateIssueRuleSets
    {
        AlwaysRequiredFields,
        Existence,
        UDF,
        SiteAndUserPermissions
    }
}
