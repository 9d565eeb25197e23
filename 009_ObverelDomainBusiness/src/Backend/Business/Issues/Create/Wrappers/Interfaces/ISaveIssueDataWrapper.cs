/*
 * Gathers the persistence calls of issue creation behind one interface, with shapes matching
 * IIssueSaveInteractor, IIssueNoteSaveInteractor, ICreateUdfIssueDataInteractor and
 * IIssueSlaInteractor. SaveIssueData returns the new issue's int id, and the description, note,
 * UDF, SLA and hours calls take an issue id as issueIid.
 */
using Obverel.Domain.Business.Issues.Create.Models;
using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces
{
    public interface ISaveIssueDataWrapper
    {
        /// <summary>
        /// The int in the response is the created issue's internal id, not its issue number.
        /// </summary>
        Task<ServiceLayerResponse<int>> SaveIssueData(CreateIssue issueData, IUserIds userIds);

        Task<ServiceLayerResponse> UpdateHoursOnIssue(int issueIid);

        Task<ServiceLayerResponse> SaveDescription(int issueIid, CreateIssue request, IUserIds initiatingUserId);

        Task<ServiceLayerResponse> SaveNote(int issueIid, CreateIssue request, IUserIds initiatingUserId);

        Task<ServiceLayerResponse> SaveUdfIssueData(CreateUdfIssueData udfIssueData, int issueIid);

        Task<ServiceLayerResponse> IssueSubmitSlaProcess(int issueIid, ProcessIssueSlaRequest request);

        Task<ServiceLayerResponse> SaveIssueAssets(IssueAssetSaveRequest request, IUserIds initiatingUserId);

        /// <summary>
        /// Takes only the UDF data and no issue id, and returns int ids in a wrapped enumerable.
        /// </summary>
        Task<ServiceLayerResponse<IEnumerable<int>>> CheckListUdfsForActiveTasks(CreateUdfIssueData udfIssueData);
    }
}
