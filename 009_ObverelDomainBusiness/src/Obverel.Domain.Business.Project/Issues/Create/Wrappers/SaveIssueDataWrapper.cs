/*
 * Groups the interactors that persist a new issue's parts behind one interface. A caller then
 * needs only this one dependency to save the issue, its hours, description, note, user-defined
 * field data, SLA processing and assets. Each method awaits exactly one interactor call and
 * returns that response unchanged. The class adds no checks, ordering or shared state of its own,
 * so any call order that is needed is up to the caller.
 */
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces;
using Obverel.Domain.Business.Issues.Create.Models;
using Obverel.Domain.Business.Issues.ServiceLevels.Interfaces;
using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Business.Issues.UserDefined.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;

namespace Obverel.Domain.Business.Issues.Create.Wrappers
{
    public class SaveIssueDataWrapper : ISaveIssueDataWrapper
    {
        private readonly IIssueSaveInteractor _issueSaveInteractor;
        private readonly IIssueNoteSaveInteractor _issueNoteSaveInteractor;
        private readonly ICreateUdfIssueDataInteractor _createUdfIssueDataInteractor;
        private readonly IIssueSlaInteractor _issueSlaInteractor;
        private readonly IIssueAssetSaveInteractor _issueAssetSaveInteractor;

        /// <summary>
        /// Stores the five interactors as given, with no null checks. A null interactor only fails,
        /// with a NullReferenceException, when a method that uses it is called.
        /// </summary>
        public SaveIssueDataWrapper(
            IIssueSaveInteractor issueSaveInteractor,
            IIssueNoteSaveInteractor issueNoteSaveInteractor,
            ICreateUdfIssueDataInteractor createUdfIssueDataInteractor,
            IIssueSlaInteractor issueSlaInteractor,
            IIssueAssetSaveInteractor issueAssetSaveInteractor)
        {
            _issueSaveInteractor = issueSaveInteractor;
            _issueNoteSaveInteractor = issueNoteSaveInteractor;
            _createUdfIssueDataInteractor = createUdfIssueDataInteractor;
            _issueSlaInteractor = issueSlaInteractor;
            _issueAssetSaveInteractor = issueAssetSaveInteractor;
        }

        public async Task<ServiceLayerResponse<int>> SaveIssueData(CreateIssue issueData, IUserIds initiatingUser)
        {
            return await _issueSaveInteractor.SaveIssueData(issueData, initiatingUser);
        }

        public async Task<ServiceLayerResponse> UpdateHoursOnIssue(int issueIid)
        {
            return await _issueSaveInteractor.UpdateHoursOnIssue(issueIid);
        }

        /// <summary>
        /// SaveDescription and SaveNote pass identical arguments to the same note interactor. Only
        /// the method chosen on that interactor differs between them.
        /// </summary>
        public async Task<ServiceLayerResponse> SaveDescription(int issueIid, CreateIssue request, IUserIds initiatingUserId)
        {
            return await _issueNoteSaveInteractor.SaveDescription(issueIid, request, initiatingUserId);
        }

        public async Task<ServiceLayerResponse> SaveNote(int issueIid, CreateIssue request, IUserIds initiatingUserId)
        {
            return await _issueNoteSaveInteractor.SaveNote(issueIid, request, initiatingUserId);
        }

        public async Task<ServiceLayerResponse> SaveUdfIssueData(CreateUdfIssueData udfIssueData, int issueIid)
        {
            return await _createUdfIssueDataInteractor.SaveUdfIssueData(udfIssueData, issueIid);
        }

        /// <summary>
        /// The public name differs from the interactor's. This calls ProcessIssueSla and passes the
        /// issue id and request through as they are.
        /// </summary>
        public async Task<ServiceLayerResponse> IssueSubmitSlaProcess(int issueIid, ProcessIssueSlaRequest request)
        {
            return await _issueSlaInteractor.ProcessIssueSla(issueIid, request);
        }

        /// <summary>
        /// Forwards to SaveAsset on the asset interactor. Unlike the description, note, UDF and SLA
        /// calls, this takes no separate issue id.
        /// </summary>
        public async Task<ServiceLayerResponse> SaveIssueAssets(IssueAssetSaveRequest request, IUserIds initiatingUserId)
        {
            return await _issueAssetSaveInteractor.SaveAsset(request, initiatingUserId);
        }

        /// <summary>
        /// Shares the UDF interactor with SaveUdfIssueData but takes no issue id. The returned
        /// ints, including an empty or failed result, are handed back without inspection.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<int>>> CheckListUdfsForActiveTasks(CreateUdfIssueData udfIssueData)
        {
            return await _createUdfIssueDataInteractor.CheckListUdfsForActiveTasks(udfIssueData);
        }
    }
}
