/*
 * Lists the three passwordless login actions: request, extend and revoke.
 */
namespace Obverel.Domain.Models.Authentication;

public enum PasswordlessLoginAction
{
    Request,
    Extend,
    Revoke,
}
