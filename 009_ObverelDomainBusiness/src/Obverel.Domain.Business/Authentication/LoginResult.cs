/*
 * Success sets IsAuthenticated with the user id and no message. Failure leaves IsAuthenticated
 * false and carries the reason.
 */
namespace Obverel.Domain.Business.Authentication;

/// <summary>
/// The outcome of one sign-in attempt.
/// </summary>
public class LoginResult
{
    public bool IsAuthenticated { get; set; }

    public string UserId { get; set; }

    public string Message { get; set; }

    public static LoginResult Success(string userId) => new() { IsAuthenticated = true, UserId = userId };

    public static LoginResult Failure(string userId, string message) => new() { UserId = userId, Message = message };
}
