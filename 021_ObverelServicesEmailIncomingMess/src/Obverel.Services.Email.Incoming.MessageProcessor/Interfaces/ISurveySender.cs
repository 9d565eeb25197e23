/*
 * Contract for sending a survey invite for a closed issue when needed, where class and sub-status
 * ids may be null.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface ISurveySender
{
    Task SendSurveyInviteIfNeeded(int closedIssueNbr, int? classId, int issueTypeId, int? subStatusId,
        string initiatingUserId);
}
