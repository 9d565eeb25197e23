using Obverel.Domain.Models.Issue.Visibility;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Interfaces
{
    /// <summary>
    /// Allows a caller to determine what requirements must be met for an issue to be visible to a user. This component's primary use is for its usage in the domain graphql structure to filter
    /// issues. This interface is not intended for detailed views, since form-level, property specific permissions are not implemented (a user has a data entry role or they don't).
    /// </summary>
    public interface IIssueVisibility
    {
        /// <summary>
        /// Retrieves the visibility settings based on permissions.
        /// </summary>
        /// <param name="userId">The id of the user associated with the inquiry.</param>
        /// <returns>An object containing any flags that are indicative of user permissions that map to restrictions on issue visibility. Used as part of IQueryable criteria.</returns>
        Task<IssueVisibilitySettings> GetAllowedIssueRequirements(string userId);
    }
}
