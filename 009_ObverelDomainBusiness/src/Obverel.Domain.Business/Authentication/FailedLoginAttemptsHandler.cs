/*
 * Declares tracking of failed logins per user id: record a failure, check whether there have been
 * too many, and reset the count.
 */
namespace Obverel.Domain.Business.Authentication;

public interface IFailedLoginAttemptsHandler {
    Task ProcessNewFailedLoginAttemptForUser(string userId);
    Task<bool> HasUserFailedAuthenticationTooManyTimes(string userId);
    Task ResetCountOfFailedLoginAttemptsForUser(string userId);
}
