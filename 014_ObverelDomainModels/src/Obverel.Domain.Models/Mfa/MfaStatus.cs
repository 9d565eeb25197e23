namespace Obverel.Domain.Models.Mfa
{
    /// <summary>
    /// Four names share 0, so ToString on 0 may return any of them.
    /// </summary>
    public enum MfaStatus
    {
        Disabled = 0,
        Email = 1,
        Totp = 2,

        // Names the other parts use for this enum.
        Authenticator = Totp,
        NotSetUp = Disabled,
        NotRequired = Disabled,
        StickyMfa = Disabled,
    }
}
