using Obverel.Domain.Models.Issue.Create.ServiceLevelIssues;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;

namespace Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;

/// <summary>
/// Most members are keyed by issueIid, but create and update take a request object and return an
/// int.
/// </summary>
public interface IIssueSlaRepository
{
    /// <summary>
    /// Retrieves SLA details for an asset on an issue.
    /// </summary>
    /// <param name="issueIid"></param>
    /// <returns></returns>
    public Task<SlaCalcResult?> GetAssetSlas(int issueIid);

    /// <summary>
    /// Retrieves the current asset(s) on Issue Assets table.
    /// </summary>
    /// <param name="issueIid">ClIid of the the issue</param>
    /// <returns></returns>
    public Task<AssetsOnIssue?> GetAssetsOnIssue(int issueIid);

    /// <summary>
    /// Retrieves the id of the SLA currently applied to the issue.
    /// </summary>
    /// <param name="issueIid">Clid of the issue</param>
    /// <returns></returns>
    public Task<int> GetCurrentAppliedSlaId(int issueIid);

    /// <summary>
    /// Creates new service level issue.
    /// </summary>
    /// <param name="serviceLevelIssue"></param>
    /// <returns></returns>
    public Task<int> CreateServiceLevelIssue(CreateServiceLevelIssue serviceLevelIssue);

    /// <summary>
    /// Updates existing service level issue.
    /// </summary>
    /// <param name="serviceLevelIssue"></param>
    /// <returns></returns>
    public Task<int> UpdateServiceLevelIssue(UpdateServiceLevelIssue serviceLevelIssue);

    /// <summary>
    /// Removes service level issue.
    /// </summary>
    /// <param name="issueIid"></param>
    /// <returns></returns>
    public Task RemoveServiceLevelIssue(int issueIid);

    /// <summary>
    /// Gets first date note was created.
    /// </summary>
    /// <param name="issueIid"></param>
    /// <returns></returns>
    public Task<DateTime?> GetFirstResponseNoteDate(int issueIid, string submittedBy);


    /// <summary>
    /// The result is a nullable double, so callers must handle a missing value before storing it.
    /// </summary>
    public Task<double?> ExecuteFirstResponseCalculation(int issueIid);

    /// <summary>
    /// Filters service level agreements based on the provided search criteria.
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    public Task<IEnumerable<SlaCalcResult>> IssueSubmitSlaCalcQuery(SlaCalcRootFilter filter);

    /// <summary>
    /// This takes a float, while ExecuteFirstResponseCalculation returns a double?. Storing that
    /// result needs a null check and narrows its precision.
    /// </summary>
    public Task UpdateResponseTime(int issueIid, float responseTime);

}
