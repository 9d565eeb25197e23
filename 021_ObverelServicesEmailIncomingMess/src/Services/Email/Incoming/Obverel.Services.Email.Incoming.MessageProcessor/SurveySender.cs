/*
 * Decides after an issue is closed whether a survey invitation goes out. The rule whose criteria
 * best fit the issue's class, issue type and sub-status is chosen first. If one is found, its
 * close count is bumped and the rule is re-read. An invitation is sent only when the count has
 * reached the rule's interval, and the count is then reset. Every database step goes through the
 * survey and parameters repositories, and the calls are awaited one after another.
 */
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class SurveySender : ISurveySender
    {
        private readonly ILogger<SurveySender> _logger;
        private readonly ISurveyRepository _surveyRepository;
        private readonly IParametersRepository _parametersRepository;

        public SurveySender(
            ILogger<SurveySender> logger,
            ISurveyRepository surveyRepository,
            IParametersRepository parametersRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _surveyRepository = surveyRepository;
            _parametersRepository = parametersRepository;
            _logger.LogExit();
        }

        public async Task SendSurveyInviteIfNeeded(int closedIssueNbr, int? classId, int issueTypeId, int? subStatusId, string initiatingUserId)
        {
            _logger.LogEntry();

            // A result of 0 means no rule matched, because FirstOrDefault yields 0 for an empty
            // sequence.
            var surveyId = await GetIdOfMatchingSurvey(classId, issueTypeId, subStatusId);
            if (surveyId > 0)
            {
                // The count is incremented before the rule is read, so the rule that is logged and
                // tested below already carries this closure.
                await _surveyRepository.UpdateCloseCount(surveyId, closedIssueNbr);
                var surveyRule = await _surveyRepository.GetRuleBySurveyId(surveyId);
                LogMatchedSurvey(surveyRule);
                await SendSurveyInvitationIfNeeded(closedIssueNbr, surveyId, surveyRule, initiatingUserId);
            }

            _logger.LogExit();
        }

        private async Task<int> GetIdOfMatchingSurvey(int? classId, int issueTypeId, int? subStatusId)
        {
            // A rule field of 0 is a wildcard. A non-zero field must equal the issue's value, and
            // a null class or sub-status only ever passes a wildcard. Each non-zero equal field
            // adds 1 to the strength. Example: class 5, type 2. Rule (0,2,0) scores 1, rule
            // (5,2,0) scores 2, and rule (5,3,0) is filtered out, so the second rule's survey is
            // chosen.
            return (from sr in (await _surveyRepository.GetRules())
                    where (sr.ClassId == 0 || sr.ClassId == classId)
                          && (sr.IssueTypeId == 0 || sr.IssueTypeId == issueTypeId)
                          && (sr.SubStatusId == 0 || sr.SubStatusId == subStatusId)
                    select (SurveyId: sr.SurveyId,
                            ClassMatch: (sr.ClassId != 0 && sr.ClassId == classId) ? 1 : 0,
                            itMatch: (sr.IssueTypeId != 0 && sr.IssueTypeId == issueTypeId) ? 1 : 0,
                            ssMatch: (sr.SubStatusId != 0 && sr.SubStatusId == subStatusId) ? 1 : 0)
                            into sr
                    select (SurveyId: sr.SurveyId,
                            matchStrength: sr.itMatch + sr.ssMatch + sr.ClassMatch)
                            into m
                    orderby m.matchStrength descending
                    select m.SurveyId)
                   .FirstOrDefault();
        }

        private void LogMatchedSurvey(SurveyRule surveyRule)
        {
            _logger.LogInformation(
                    "Matched Survey #{surveyId} with Closed Interval {surveyRuleInterval}. Updated Closed Count to {surveyCloseCount} (pending successful processing of IEM Issue).",
                    surveyRule.SurveyId,
                    surveyRule.Interval,
                    surveyRule.ClosedIssueCount);
        }

        private async Task SendSurveyInvitationIfNeeded(int closedIssueNbr, int surveyId, SurveyRule surveyRule, string initiatingUserId)
        {
            // An interval of 0 or less turns invitations off. Example: interval 10 with the count
            // now at 10 sends and resets; at 9 nothing happens.
            if (surveyRule.Interval > 0 && surveyRule.ClosedIssueCount >= surveyRule.Interval)
            {
                _logger.LogInformation(
                    "Sending Survey Invitation for Survey #{surveyId} (pending successful processing of IEM Issue).",
                    surveyId);

                var isHtmlEmailEnabled = await _parametersRepository.IsHtmlEmailEnabled();
                await _surveyRepository.SendSurveyInvitation(surveyId, closedIssueNbr, isHtmlEmailEnabled, initiatingUserId);
                // The reset comes after the send, so if sending throws the count is left at or
                // above the interval.
                await _surveyRepository.ResetCloseCount(surveyId);
            }
        }
    }
}
