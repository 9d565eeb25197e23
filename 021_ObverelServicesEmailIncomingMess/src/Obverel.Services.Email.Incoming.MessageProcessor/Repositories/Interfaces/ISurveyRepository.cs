/*
 * Contract for survey rules and invites: reading rules, updating and resetting a survey's close
 * count, and sending an invitation for a closed issue.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface ISurveyRepository
{
    Task<IEnumerable<SurveyRule>> GetRules();

    Task UpdateCloseCount(int surveyId, int closedIssueNbr);

    Task ResetCloseCount(int surveyId);

    Task<SurveyRule> GetRuleBySurveyId(int surveyId);

    Task SendSurveyInvitation(int surveyId, int closedIssueNbr, bool useHtmlEmail, string initiatingUserId);
}
