/*
 * Declares post-login steps: choosing the redirect URL for an authenticated user and updating that
 * user's login history.
 */
namespace Obverel.Domain.Business.Authentication.Interfaces;
public interface IPostLoginProcess {
    Task<string> GetAuthenticatedUserRedirectUrl(string userId, bool isMobile);

    Task UpdateAllLoginHistoryForUserAsync(string userId);
}
