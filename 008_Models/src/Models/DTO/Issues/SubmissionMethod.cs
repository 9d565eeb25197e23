/*
 * Values are set explicitly from 1 to 8 with none at 0, so an unset field holds a number that has
 * no name.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Issues
{
    public enum SubmissionMethod
    {
        SubmitIssueScreen = 1,
        Copied = 2,
        SubmitIssueScreenWithIssueTemplate = 3,
        ScheduledIssue = 4,
        IncomingEmail = 5,
        IncomingEmailWithIssueTemplate = 6,
        GlobalIssueBulkSubmit = 7,
        API = 8
    }
}
