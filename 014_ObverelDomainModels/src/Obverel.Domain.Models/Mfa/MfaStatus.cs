namespace Obverel.Domain.Models.Mfa
{
    public enum MfaStatus
    {
        Disabled = 0,
        Email = 1,
        Totp = 2
    }
}
