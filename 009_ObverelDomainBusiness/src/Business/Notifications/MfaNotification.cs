/*
 * Emails a given address about MFA events: a status change, a failed attempt or a lockout. Each
 * public method first reads the application feature state. It returns without sending when
 * outgoing email is off or the address is null or empty. Otherwise it loads translations, turns
 * label keys into subject and body text, and sends through the base class's string-address
 * overload. SetupTranslations must run before TranslateLabels, so each method repeats that call
 * inside its guard.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Notifications.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Notifications;

public class MfaNotification(IEmailNotificationRepository emailNotificationRepository,
        IApplicationParameterInteractor parameterRepository, ILabelTranslator labelTranslator)
    : EmailNotification(emailNotificationRepository), IMfaNotification
{

    /// <summary>
    /// The same update word fills the {0} placeholder in both the translated subject and the
    /// translated body.
    /// </summary>
    public async Task OnMfaChanged(string userId, MfaStatus oldStatus, MfaStatus newStatus, string? email,
        string initiatingUser)
    {
        var applicationFeatureState = await parameterRepository.GetApplicationFeatureState();
        if (applicationFeatureState.IsOutgoingEmailEnabled && !string.IsNullOrEmpty(email))
        {
            // Runs only once sending is certain, so no translations are loaded when email is
            // disabled.
            await labelTranslator.SetupTranslations();
            var updateWord = GetUpdateWord(oldStatus, newStatus);
            await SendMessageToEmailsAsync(userId,
                email,
                string.Format(labelTranslator.TranslateLabels(EmailMessages.MfaChangeSubject), updateWord),
                string.Format(labelTranslator.TranslateLabels(EmailMessages.MfaChangeBody), updateWord)
            );
        }
    }

    public async Task OnFailedMfa(string userId, string? email, 
        string? ipAddress, DateTime attemptDateUtc)
    {
        var applicationFeatureState = await parameterRepository.GetApplicationFeatureState();
        if (applicationFeatureState.IsOutgoingEmailEnabled && !string.IsNullOrEmpty(email))
        {
            await labelTranslator.SetupTranslations();
            // The IP address fills {0} and the UTC attempt time fills {1}. A null IP address
            // formats as an empty string.
            var body = string.Format(labelTranslator.TranslateLabels(EmailMessages.OnFailedMfaBody), ipAddress,
                attemptDateUtc);
            await SendMessageToEmailsAsync(userId, email,
                labelTranslator.TranslateLabels(EmailMessages.OnFailedMfaSubject), body);
        }
    }

    public async Task OnMfaLockedOut(string userId, string? email)
    {
        var applicationFeatureState = await parameterRepository.GetApplicationFeatureState();
        if (applicationFeatureState.IsOutgoingEmailEnabled && !string.IsNullOrEmpty(email))
        {
            await labelTranslator.SetupTranslations();
            var subject = labelTranslator.TranslateLabels(EmailMessages.OnMfaLockedOutSubject);
            var body = labelTranslator.TranslateLabels(EmailMessages.OnMfaLockedOutBody);
            await SendMessageToEmailsAsync(userId, email, subject, body);
        }
    }

    /// <summary>
    /// Traced cases: Disabled to Disabled gives "updated", Disabled to any other status gives
    /// "enabled", any other status to Disabled gives "disabled", and a change between two
    /// non-Disabled statuses gives "updated". These words are English literals and are not passed
    /// through the translator.
    /// </summary>
    private static string GetUpdateWord(MfaStatus oldStatus, MfaStatus newStatus)
    {
        if (oldStatus == newStatus ||
            (newStatus != MfaStatus.Disabled && oldStatus != MfaStatus.Disabled))
            return "updated";
        return newStatus == MfaStatus.Disabled ? "disabled" : "enabled";
    }
}
