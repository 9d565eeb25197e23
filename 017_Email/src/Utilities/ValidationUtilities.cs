using System.Net.Mail;

namespace Obverel.Services.Email.Common.Utilities;

public static class ValidationUtilities
{
    /// <summary>True when the text is one plain email address (user@domain), without a display name.</summary>
    public static bool IsEmailAddressValid(string emailAddress)
    {
        return !string.IsNullOrWhiteSpace(emailAddress)
               && MailAddress.TryCreate(emailAddress, out var mailAddress)
               && mailAddress.Address == emailAddress.Trim();
    }
}
