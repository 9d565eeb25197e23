using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Infrastructure.Caching;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;

namespace Obverel.Domain.Business.Issues.Update
{
    /// <summary>
    /// Business class that contains methods that operate on issues in a more one-off manner, without other
    /// body of classes or infrastructure for reusability.
    /// </summary>
    public class IssueOperations(IIssueVisibility issueVisibility, IIssueRepository issueRepository, ICacheManager cacheManager)
        : IIssueOperations
    {
        private readonly IIssueVisibility _issueVisibility = issueVisibility;
        private readonly IIssueRepository _issueRepository = issueRepository;
        private readonly ICacheManager _cacheManager = cacheManager;

        /// <summary>
        /// Retrieves the specified issue from the database, based on the provided issue id. 
        /// </summary>
        /// <param name="issueNumber">The issue id that will be used to retrieve the issue.</param>
        /// <param name="initiatingUser">The user who initiated the request, used to determine issue visibility.</param>
        /// <returns>An issue object that contains information about this particular issue.</returns>
        /// <remarks>Issues returned through this method are not checked for workflow state or deletion, since
        /// it is intended to be used in contexts already outside of the core workflow. Issues should be retrieved
        /// through other business classes that handle general issue operations.</remarks>
        public async Task<ViewIssue?> GetIssue(int issueNumber, IUserIds initiatingUser)
        {
            var filter = new AdvancedIssueRootFilter()
            {
                Filter = new AdvancedIssueFilter() { IssueNumber = issueNumber },
                ReturnAll = true
            };

            var issueVisibility = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);

            return await _cacheManager.AddOrRetrieveExistingFromCacheAsync(
                _cacheManager.GenerateCacheOptions($"IssueOperations_GetIssue_{initiatingUser.Id}_{issueNumber}",
                    async () =>
                    {
                        var result = await _issueRepository.Search(filter, issueVisibility);

                        return result.Items.FirstOrDefault();
                    }, cacheExpirationTimeInMilliseconds: 10000));
        }
    }
}
