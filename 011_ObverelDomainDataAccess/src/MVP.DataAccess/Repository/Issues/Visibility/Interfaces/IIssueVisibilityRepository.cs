using Obverel.Domain.Models.Issue.Visibility;

namespace Obverel.Domain.DataAccess.Repository.Issues.Visibility.Interfaces;

/// <summary>
/// GetRequiredUserDetails returns a nullable result, which visibility checks must handle before
/// using it.
/// </summary>
public interface IIssueVisibilityRepository
{
    /// <summary>
    /// Get all information about a user that can be used to determine record visibility.
    /// </summary>
    /// <param name="userId"></param>
    /// <returns>User Details</returns>
    Task<UserDetails?> GetRequiredUserDetails(string userId);
}
