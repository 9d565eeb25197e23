/*
 * Emails a profile-change notice to every address in the union of a user's old and new email
 * lists. There are two entry points: one takes raw email strings plus a caller-supplied change
 * flag, the other compares two User objects field by field. Both split the address strings into
 * sorted, distinct lists, so reordering or repeating addresses is not seen as a change. Each
 * builds a reason phrase, substitutes it into the subject and body templates before translating
 * them, and passes the result to the inherited send method.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Notifications.Interfaces;

using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Notifications;

public class ProfileChangeNotification(IEmailNotificationRepository emailRepository,
    ILabelTranslator labelTranslator, IApplicationParameterInteractor parameterRepository)
    : EmailNotification(emailRepository), IProfileChangeNotification
{
    /// <summary>
    /// Used by GetDistinctEmailList, so "a;b,b" becomes ["a","b"]; entries are not trimmed, so "a,
    /// b" yields "a" and " b".
    /// </summary>
    private readonly char[] _emailSeparators = [';', ','];

    public async Task OnProfileChange(string userId, string oldEmail, string newEmail, bool hasPropertyChanged,
        string initiatingUser)
    {
        // Translations are set up on every call, even when no email ends up being sent.
        await labelTranslator.SetupTranslations();

        var oldEmailList = GetDistinctEmailList(oldEmail);
        var newEmailList = GetDistinctEmailList(newEmail);
        var uniqueEmailList = GetDistinctEmailListUnion(newEmailList, oldEmailList);
        // An empty reason, meaning the lists are equal and no property changed, skips sending
        // regardless of the parameter.
        var reasonForUpdate = GetChangedPropertyName(hasPropertyChanged, oldEmailList, newEmailList);

        if (!string.IsNullOrWhiteSpace(reasonForUpdate) &&
            parameterRepository.GetApplicationParameterValueOrDefaultAsBoolean(
                global::Obverel.Domain.Common.Globals.Globals.ApplicationParameter.ChangeProfileNotifyUser))
            await SendMessageToEmailsAsync(userId,
                uniqueEmailList,
                labelTranslator.TranslateLabels(EmailMessages.ProfileChangeSubject.Replace("{0}", reasonForUpdate)),
                labelTranslator.TranslateLabels(EmailMessages.ProfileChangeBody.Replace("{0}", reasonForUpdate)));
    }

    public async Task OnProfileChange(User newUser, User oldUser)
    {
        var oldEmailList = GetDistinctEmailList(oldUser.Email);
        var oldAndNewEmails = GetDistinctEmailListUnion(GetDistinctEmailList(newUser.Email), oldEmailList);
        // Both lists are sorted and distinct, so "b;a" against "a,b" counts as unchanged; the
        // comparison is case-sensitive.
        var emailChanged = !oldEmailList.SequenceEqual(GetDistinctEmailList(newUser.Email));

        var profileChanged = DetermineIfProfileChanged(newUser, oldUser);

        // Returning early here means translations are only set up when a message will actually go
        // out.
        if (!await ShouldSendNotification(emailChanged, profileChanged))
        {
            return;
        }

        await labelTranslator.SetupTranslations();

        var reasonForUpdate = GetReasonForChange(emailChanged, profileChanged);
        await SendMessageToEmailsAsync(newUser.Id, oldAndNewEmails,
            labelTranslator.TranslateLabels(EmailMessages.ProfileChangeSubject.Replace("{0}", reasonForUpdate)),
            labelTranslator.TranslateLabels(EmailMessages.ProfileChangeBody.Replace("{0}", reasonForUpdate)));
    }

    /// <summary>
    /// Only reached once at least one flag is true, so the "profile" fallback means profile-only.
    /// </summary>
    private static string GetReasonForChange(bool emailChanged, bool profileChanged)
    {
        return emailChanged && profileChanged ? "email and profile" : (emailChanged ? "email" : "profile");
    }

    /// <summary>
    /// All three conditions must hold: a change occurred, outgoing email is enabled and profile
    /// notifications are enabled.
    /// </summary>
    private async Task<bool> ShouldSendNotification(bool emailChanged, bool profileChanged)
    {
        var applicationFeatureState = await parameterRepository.GetApplicationFeatureState();
        return ((emailChanged || profileChanged) && applicationFeatureState.IsOutgoingEmailEnabled &&
                applicationFeatureState.IsProfileNotificationsEnabled);
    }

    /// <summary>
    /// Plain string equality, so a null-to-empty change or a case change counts as a profile
    /// change, as does a differing Id.
    /// </summary>
    private static bool DetermineIfProfileChanged(User newUser, User oldUser)
    {
        return oldUser.FirstName != newUser.FirstName ||
               oldUser.LastName != newUser.LastName ||
               oldUser.DisplayName != newUser.DisplayName ||
               oldUser.PhoneNumber != newUser.PhoneNumber ||
               oldUser.Sms != newUser.Sms ||
               oldUser.AddressOne != newUser.AddressOne ||
               oldUser.AddressTwo != newUser.AddressTwo ||
               oldUser.City != newUser.City ||
               oldUser.State != newUser.State ||
               oldUser.Zip != newUser.Zip ||
               oldUser.Country != newUser.Country ||
               oldUser.Id != newUser.Id;
    }

    private List<string> GetDistinctEmailList(string email)
    {
        return email
            .Split(_emailSeparators)
            .Where(e => !string.IsNullOrWhiteSpace(e))
            .Distinct()
            .OrderBy(e => e)
            .ToList();
    }

    /// <summary>
    /// Union already removes duplicates; sorting keeps the recipient order stable.
    /// </summary>
    private List<string> GetDistinctEmailListUnion(IEnumerable<string> newEmailList,
        IEnumerable<string> oldEmailList)
    {
        return oldEmailList.Union(newEmailList)
            .Where(e => !string.IsNullOrWhiteSpace(e))
            .Distinct()
            .OrderBy(e => e)
            .ToList();
    }

    /// <summary>
    /// Example: old ["a"], new ["a","b"], flag true gives "email and profile"; equal lists with
    /// flag false give an empty string.
    /// </summary>
    private static string GetChangedPropertyName(bool hasPropertyChanged, IEnumerable<string> oldEmailList,
        IEnumerable<string> distinctEmails)
    {
        if (!oldEmailList.SequenceEqual(distinctEmails))
            return hasPropertyChanged ? "email and profile" : "email";
        return hasPropertyChanged ? "profile" : string.Empty;
    }
}
