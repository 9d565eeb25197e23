/*
 * Saves user-defined field data for an issue and finds which chosen list values have active tasks,
 * both through the UDF issue data repository. SaveUdfIssueData reports outcomes in a
 * ServiceLayerResponse instead of throwing: a Notice when there is nothing to save, and a logged
 * Error when the repository throws. CheckListUdfsForActiveTasks gathers ids from single-select and
 * multi-select list fields, passes them to the repository and returns the ids it reports.
 */
using Obverel.Domain.Business.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.IssueData.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.UserDefined
{
    public class CreateUdfIssueDataInteractor : ICreateUdfIssueDataInteractor
    {
        private readonly IUdfIssueDataRepository _udfIssueDataRepository;
        private readonly ILogger<CreateUdfIssueDataInteractor> _logger;

        public CreateUdfIssueDataInteractor(
            ILogger<CreateUdfIssueDataInteractor> logger,
            IUdfIssueDataRepository udfIssueDataRepository
        )
        {
            _logger = logger;
            _udfIssueDataRepository = udfIssueDataRepository;
        }

        public async Task<Models.ServiceLayerResponse> SaveUdfIssueData(CreateUdfIssueData udfIssueData, int issueIid)
        {
            var response = new Models.ServiceLayerResponse();

            try
            {
                // Null input, or all ten field collections empty, skips the repository call
                // entirely.
                if (udfIssueData == null || IsUdfIssueDataEmpty(udfIssueData))
                {
                    return response.AddInfo<Models.Notice>("No UDF issue data provided to save.");
                }

                await _udfIssueDataRepository.SaveUdfIssueData(udfIssueData, issueIid);
                
                // A successful save returns the response with no info added.
                return response;
            }
            catch (Exception ex)
            {
                // Any repository exception is logged and turned into an Error entry, so callers
                // must inspect the response to detect failure.
                _logger.LogError(ex, ex.Message);
                return response.AddInfo<Models.Error>($"Error saving UDF issue data: {ex.Message}");
            }
        }

        public async Task<Models.ServiceLayerResponse<IEnumerable<int>>> CheckListUdfsForActiveTasks(CreateUdfIssueData udfIssueData)
        {
            var response = new Models.ServiceLayerResponse<IEnumerable<int>>();

            // Unlike the save path, this method has no try/catch, so repository exceptions reach
            // the caller. Empty input returns a response with no data and no notice.
            if (udfIssueData == null || (!udfIssueData.List.Any() && !udfIssueData.MultiSelectList.Any()))
            {
                return response;
            }

            var allListIds = new List<int>();
            // Single-select values can be null and are dropped. Duplicates are kept, so an id
            // chosen in two fields is sent twice.
            allListIds.AddRange(udfIssueData.List.Select(l => l.Value).Where(i => i != null).Select(i => i!.Value));

            foreach (var multiSelect in udfIssueData.MultiSelectList.Select(l => l.Values))
            {
                allListIds.AddRange(multiSelect);
            }

            // Reached when every single-select value was null and every multi-select field had no
            // values.
            if (!allListIds.Any())
            {
                return response.AddInfo<Models.Notice>("No list IDs found in UDF issue data to check for active tasks.");
            }

            var listIdsWithActiveTasks = (await _udfIssueDataRepository.CheckListUdfsForActiveTasks(allListIds)).ToList();

            // When no ids have active tasks, the data is left unset rather than set to an empty
            // list.
            if (!listIdsWithActiveTasks.Any())
            {
                return response;
            }

            return response.SetData(listIdsWithActiveTasks);
        }

        /// <summary>
        /// Any single non-empty collection among the ten kinds means there is data to save.
        /// </summary>
        private static bool IsUdfIssueDataEmpty(CreateUdfIssueData udfIssueData)
        {
            return !udfIssueData.AssociatedIssue.Any()
                && !udfIssueData.MultiSelectList.Any()
                && !udfIssueData.List.Any()
                && !udfIssueData.Text.Any()
                && !udfIssueData.Date.Any()
                && !udfIssueData.Number.Any()
                && !udfIssueData.YesNo.Any()
                && !udfIssueData.LargeText.Any()
                && !udfIssueData.Decimal.Any()
                && !udfIssueData.Hyperlink.Any();
        }
    }
}
