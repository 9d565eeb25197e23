/*
 * The main issue data-access contract. It covers issue search under given visibility settings,
 * reading and updating single issues, and attachment log entries. It also covers filtering issue
 * numbers by visibility or by submitter within bounds, global and child issue lookups, and UDF
 * definition search. A group of generic members runs stored procedures or query text and maps the
 * rows to a caller-chosen type T. Per-user and per-entity UDF retrieval and an int DoesExist are
 * inherited.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IIssueRepository: IUdfDefinitionRetrievalRepository, IExistingEntityRepository<int>
    {
        Task<Paged<ViewIssue>> Search(AdvancedIssueRootFilter filter, IssueVisibilitySettings visibilitySettings);

        Task<BasicIssue> GetIssue(int issueNumber);

        /// <summary>
        /// The upload and privacy entries take attachmentFileNames while the delete entry takes
        /// attachmentFileName, each passed as one string.
        /// </summary>
        Task AddAttachmentUploadLogEntryForIssue(PrivateableAttachmentInput attachmentInput, string userID, string attachmentFileNames);

        Task AddAttachmentPrivacySetLogEntryForIssue(PrivateableAttachmentInput attachmentInput, string userID, string attachmentFileNames);

        Task AddAttachmentDeleteLogEntryForIssue(PrivateableAttachmentInput attachmentInput, string userID, string attachmentFileName);

        Task UpdateIssue(int issueNumber, UpdatedIssueValues newIssueValues, string currentUser);

        Task<IEnumerable<int>> GetIssueNumbersBetweenBoundsWhereUserIsSubmitter(string user, int lowerBound, int upperBound);

        Task<IEnumerable<int>> FilterIssuesByVisibility(IList<int> issueNumbers, string currentUser, bool includeEmail = true);

        Task<BasicIssue> GetIssueForNote(int noteId);

        Task<bool> IsGlobalIssue(int issueNbr);

        /// <summary>
        /// The int? result can be null, so callers must handle a child issue number with no global
        /// issue.
        /// </summary>
        Task<int?> GetGlobalIssueNumber(int childIssueNbr);

        Task<int> GetCountOfOpenIssuesForOrganization(string userId, int orgId);

        /// <summary>
        /// Checks a whole list of issue numbers in one call, alongside the single-id DoesExist
        /// inherited from IExistingEntityRepository&lt;int&gt;.
        /// </summary>
        Task<bool> DoAllExist(List<int> issueNumbers);

        Task<bool> DoOpenIssuesReferenceIssueType(int issueTypeId);
        /// <summary>
        /// Returns ALL matching udfDefinitions, even if they're not connected to an issueform.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        Task<IEnumerable<UdfDefinition>> SearchUdfDefinitions(AdvancedUdfDefinitionFilter filter);
        /// <summary>
        /// The procedure name is passed as a string and each row is mapped to T, so the caller
        /// picks the row type.
        /// </summary>
        Task<IEnumerable<T>> ExecuteStoredProcedureAsyncForReminderInteractor<T>(string storedProcedureName, string userId, DateTime day);

        Task<IEnumerable<T>> GetUserIssueCounts<T>(string userId);

        /// <summary>
        /// Takes raw query text plus user, status, organization, agent and sysadmin flags and a
        /// temporary table id, and returns rows typed as T.
        /// </summary>
        Task<IEnumerable<T>> ExecuteParameterizedStoredProcedureDependingOnAllowedIssueNumbersPrecedentResultAsync<T>(
           string queryText,
            string userId,
            string statusText,
            int organizationId,
            bool isUserAnAgent,
            string temporaryTableId,
            bool isUserSysAdmin);

        /// <summary>
        /// This member and the two below take a sort property name as a string and return rows of
        /// type T.
        /// </summary>
        Task<IEnumerable<T>> GetIssuesByTaskAvailable<T>(string userId, string sortPropertyName);

        Task<IEnumerable<T>> GetIssuesByTaskAssigned<T>(string userId, string sortPropertyName);

        Task<IEnumerable<T>> GetIssuesByKeyUserAndStatus<T>(string userId, string sortPropertyName);

        /// <summary>
        /// This member and UpdateActivityStatus take issueIid, whereas most other members take an
        /// issue number.
        /// </summary>
        Task UpdateIssueHours(int issueIid);

        Task UpdateActivityStatus(int issueIid, string activityByUserId, DateTime activityDate);

    }
}
