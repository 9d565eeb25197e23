/*
 * WaitingForMfa records whether MFA is pending and, if so, whether it began from sign-in or from a
 * magic link.
 */
namespace Obverel.Domain.Business.Authentication.Models;

public enum WaitingForMfa {
    No,
    FromSignIn,
    FromMagicLink
}
