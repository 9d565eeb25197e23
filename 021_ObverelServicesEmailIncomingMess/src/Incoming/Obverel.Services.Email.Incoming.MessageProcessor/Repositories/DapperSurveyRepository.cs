/*
 * Manages survey rules and survey invitations for closed issues through SQL text and stored
 * procedures, each run via PerformActionOnOpenConnection. Rules are read by capturing the output
 * of sp_SurveyRules_Sel into a table variable, then selecting renamed columns that Dapper maps
 * onto SurveyRule. A per-survey close counter is advanced or reset through one procedure, with a
 * Reset flag that chooses which. Sending an invitation flushes the email hold queue, creates the
 * invitation, then flushes again, with each step as its own database call.
 */
#nullable enable
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

public class DapperSurveyRepository
    : DapperBase, ISurveyRepository
{
    private const string _sqlToRetrieveSurveyRules = @"
DECLARE @SurveyRules TABLE
    (Survey_Id INT, Created_Date DATETIME, Title VARCHAR(50), Class_Id INT, IssueType_Id INT, Substatus_Id INT,
     Org_Id INT, Interval INT, Inactive INT, Close_Count INT, [Rule] INT)
INSERT INTO @SurveyRules EXEC dbo.sp_SurveyRules_Sel @SurveyID = 0, @ShowActive = 1
SELECT Survey_Id AS SurveyId, Close_Count AS ClosedIssueCount, Interval, Class_Id AS ClassId,
       IssueType_Id AS IssueTypeId,Substatus_Id AS SubstatusId
    FROM @SurveyRules
";

    private const string _sqlToRetrieveSurveyRuleById = @"
DECLARE @SurveyRules TABLE
    (Survey_Id INT, Created_Date DATETIME, Title VARCHAR(50), Class_Id INT, IssueType_Id INT, Substatus_Id INT,
     Org_Id INT, Interval INT, Inactive INT, Close_Count INT)
INSERT INTO @SurveyRules EXEC dbo.sp_SurveyRules_Sel @SurveyID = @SurveyId
SELECT Survey_Id AS SurveyId, Close_Count AS ClosedIssueCount, Interval, Class_Id AS ClassId,
       IssueType_Id AS IssueTypeId,Substatus_Id AS SubstatusId
    FROM @SurveyRules
";

    public DapperSurveyRepository(IDbConnection connection, ILogger<DapperSurveyRepository> logger)
        : base(connection, logger)
    {
        this.Logger.LogEntry();

        this.Logger.LogExit();
    }

    /// <summary>
    /// ToList materialises the rows, so the logged value and the returned value are the same list.
    /// No query runs again when the caller enumerates it.
    /// </summary>
    public async Task<IEnumerable<SurveyRule>> GetRules()
    {
        this.Logger.LogEntry();

        var result = (await this.PerformActionOnOpenConnection(
            async connection => await connection.QueryAsync<SurveyRule>(
                    _sqlToRetrieveSurveyRules,
                    commandType: CommandType.Text
                )
        )).ToList();

        this.Logger.LogOutgoingValues(new { result });

        this.Logger.LogExit();
        return result;
    }

    /// <summary>
    /// Sends Reset = 0 with the closed issue's number to sp_SurveyRulesCount_Upd.
    /// </summary>
    public async Task UpdateCloseCount(int surveyId, int closedIssueNbr)
    {
        this.Logger.LogEntry();

        var parameters = GenerateParametersForUpdateCloseCount(surveyId, closedIssueNbr);

        await this.PerformActionOnOpenConnection(
            async connection => await connection.ExecuteAsync(
                "sp_SurveyRulesCount_Upd",
                param: parameters,
                commandType: CommandType.StoredProcedure
                )
        );

        this.Logger.LogExit();
    }

    /// <summary>
    /// Uses the same procedure as UpdateCloseCount, but with Reset = 1 and IssueNbr = 0. The flag
    /// alone decides which action the procedure takes.
    /// </summary>
    public async Task ResetCloseCount(int surveyId)
    {
        this.Logger.LogEntry();

        var parameters = GenerateParametersForResetCloseCount(surveyId);

        await this.PerformActionOnOpenConnection(
            async connection => await connection.ExecuteAsync(
                "sp_SurveyRulesCount_Upd",
                param: parameters,
                commandType: CommandType.StoredProcedure
                )
        );

        this.Logger.LogExit();
    }

    /// <summary>
    /// If no survey has that ID, QueryFirstOrDefaultAsync returns the default for SurveyRule.
    /// Callers may therefore receive null even though the return type is not marked nullable.
    /// </summary>
    public async Task<SurveyRule> GetRuleBySurveyId(int surveyId)
    {
        this.Logger.LogEntry();

        var result = await this.PerformActionOnOpenConnection(
            async connection => await connection.QueryFirstOrDefaultAsync<SurveyRule>(
                _sqlToRetrieveSurveyRuleById,
                param: new { SurveyId = surveyId },
                commandType: CommandType.Text
            )
        );

        this.Logger.LogOutgoingValues(new { result });

        this.Logger.LogExit();
        return result;
    }

    /// <summary>
    /// Runs three database calls in order: flush the hold queue, create the invitation, and flush
    /// again. Each goes through its own PerformActionOnOpenConnection call. If the create call
    /// throws, the second flush does not run.
    /// </summary>
    public async Task SendSurveyInvitation(int surveyRuleSurveyId, int closedIssueNbr, bool useHtmlEmail, string initiatingUserId)
    {
        this.Logger.LogEntry();

        await this.FlushEmailHoldQueue();

        var parameters = GenerateParametersForSurveyInvitationCreate(initiatingUserId, surveyRuleSurveyId, closedIssueNbr, useHtmlEmail);

        await this.PerformActionOnOpenConnection(
            async connection => await connection.ExecuteAsync(
                "sp_SurveyInvitation_Create",
                param: parameters,
                commandType: CommandType.StoredProcedure
                )
        );

        await this.FlushEmailHoldQueue();

        this.Logger.LogExit();
    }
    /// <summary>
    /// Executes sp_EmailSendHold with no parameters. It returns the task directly instead of
    /// awaiting it, so the callers' awaits observe any failure.
    /// </summary>
    private Task FlushEmailHoldQueue()
    {
        return this.PerformActionOnOpenConnection(
            async connection => await connection.ExecuteAsync(
                "sp_EmailSendHold",
                commandType: CommandType.StoredProcedure
            )
        );
    }

    /// <summary>
    /// For example, survey 7 and closed issue 1001 produce SurveyId = 7, IssueNbr = 1001 and Reset
    /// = 0.
    /// </summary>
    private static DynamicParameters GenerateParametersForUpdateCloseCount(int surveyId, int issueNbr)
    {
        var result = new DynamicParameters();

        result.Add("SurveyId", surveyId);
        result.Add("IssueNbr", issueNbr);
        result.Add("Reset", 0);

        return result;
    }

    /// <summary>
    /// IssueNbr is fixed at 0 because the reset call carries no issue.
    /// </summary>
    private static DynamicParameters GenerateParametersForResetCloseCount(int surveyId)
    {
        var result = new DynamicParameters();

        result.Add("SurveyId", surveyId);
        result.Add("IssueNbr", 0);
        result.Add("Reset", 1);

        return result;
    }

    /// <summary>
    /// Subject, Body and BodyEnd are sent as empty strings instead of null. HtmlFlag carries the
    /// bool from useHtmlEmail unchanged.
    /// </summary>
    private static DynamicParameters GenerateParametersForSurveyInvitationCreate(string initiatingUserId, int surveyId, int issueNbr, bool isHtmlEmailEnabled)
    {
        var result = new DynamicParameters();

        result.Add("UserId", initiatingUserId);
        result.Add("SurveyId", surveyId);
        result.Add("IssueNbr", issueNbr);
        result.Add("Subject", string.Empty);
        result.Add("Body", string.Empty);
        result.Add("BodyEnd", string.Empty);
        result.Add("HtmlFlag", isHtmlEmailEnabled);

        return result;
    }
}
