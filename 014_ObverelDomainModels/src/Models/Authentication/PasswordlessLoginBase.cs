/*
 * Passwordless login request data: the user id, a duration and the requested action type.
 */
namespace Obverel.Domain.Models.Authentication;

public class PasswordlessLoginBase
{
    public string UserId { get; set; }
    public int Duration { get; set; }
    public PasswordlessLoginAction RequestType { get; set; }
}
