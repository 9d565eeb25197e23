/*
 * Holds the writes for a created issue: saving its data for an int result, setting its substatus,
 * and per-issue updates of time open and hours.
 */
using Obverel.Domain.Models.Issue.Create;

namespace Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;

public interface IIssueSaveRepository
{
    Task SetSubstatus(int issueNumber, int newSubstatusId, string initiatingUserId);
    Task<int> SaveIssueData(CreateIssue issueData);

    Task InsertIssuesTimeOpen(int issueIid);

    Task UpdateHoursOnIssue(int issueIid);
}
