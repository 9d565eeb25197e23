/*
 * Tells one configured user when a user import reports licensing errors. Each of the four entry
 * points picks a subject key, and a body key based on whether the productivity model is enabled.
 * It then hands a condition and a parameter factory to SendUserImportNotificationIfNeeded. That
 * helper checks the feature flags and the configured notify user before it evaluates either
 * delegate. No notification goes out unless every gate passes and the condition holds.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Notifications.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;

using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Notifications;

public class UserImportNotification(IEmailNotificationRepository emailNotificationRepository,
    IApplicationParameterInteractor parameterRepository, IUserRepository userRepository,
    ILabelTranslator labelTranslator, IApplicationLicense applicationLicense)
    : EmailNotification(emailNotificationRepository), IUserImportNotification
{
    /// <summary>
    /// Gates run in this order: outgoing email enabled, user reactivation enabled, a notify user id
    /// set, then that user found with an email. Only after all of these does condition run. The
    /// body parameters are built only when a message is actually sent.
    /// </summary>
    private async Task SendUserImportNotificationIfNeeded(Func<bool> condition, string subject, string body,
        Func<object[]> getBodyParameters)
    {
        var applicationFeatureState = await parameterRepository.GetApplicationFeatureState();
        var notifyUserId = applicationFeatureState.UserReactivateNotifyUserId;
        if (!applicationFeatureState.IsOutgoingEmailEnabled || !applicationFeatureState.IsUserReactivateEnabled || notifyUserId.IsNullOrEmpty())
        {
            return;
        }

        var notifyUser = await userRepository.GetById(notifyUserId);
        if (notifyUser == null || notifyUser.Email.IsNullOrEmpty())
        {
            return;
        }
        
        if (condition())
        {
            await labelTranslator.SetupTranslations();
            // The subject is formatted with no arguments. The body receives the array from
            // getBodyParameters, which can be empty when the template has no placeholders.
            await SendMessageToEmailsAsync(notifyUser.Id, notifyUser.Email, string.Format(labelTranslator.TranslateLabels(subject)),
                string.Format(labelTranslator.TranslateLabels(body), getBodyParameters()));
        }
    }

    /// <summary>
    /// ["u1", "u2"] becomes "u1, u2".
    /// </summary>
    private static string FormatUserIdsForAdfsEmail(IEnumerable<string> userIds)
    {
        return string.Join(", ", userIds);
    }


    public async Task OnUserAdImport(UserSpecificationSet userSpecificationSet)
    {
        var subject = EmailMessages.UserImportAdLicenseErrorSubject;
        var body = applicationLicense.IsProductivityModelEnabled
            ? EmailMessages.UserImportAdTeamLicenseErrorBody
            : EmailMessages.UserImportAdSupportLicenseErrorBody;

        // Sends only if some error's Source equals this exact literal. The body gets no
        // parameters.
        await SendUserImportNotificationIfNeeded(() => userSpecificationSet.Errors.Any(e =>
                e.Source == "ValidatelicenseValidatableUserModelSetAgainstLicensingRulesAsync"
            ), subject, body, () => []);
    }

    public async Task OnUserAdfsImport(IList<string> userIdsWithLicensingErrors)
    {
        var subject = EmailMessages.UserImportAdfsLicenseErrorSubject;
        var body = applicationLicense.IsProductivityModelEnabled
            ? EmailMessages.UserImportAdfsTeamLicenseErrorBody
            : EmailMessages.UserImportAdfsSupportLicenseErrorBody;

        // Only the first id fills {0}: ["u7", "u9"] gives "u7".
        await SendUserImportNotificationIfNeeded(() =>
            userIdsWithLicensingErrors.Any(), subject, body, () => [userIdsWithLicensingErrors.First()]);
    }

    public async Task OnUserAdLoginImport(UserSpecificationSet userSpecificationSet)
    {
        var subject = EmailMessages.UserImportLoginLicenseErrorSubject;
        var body = applicationLicense.IsProductivityModelEnabled
            ? EmailMessages.UserImportLoginTeamLicenseErrorBody
            : EmailMessages.UserImportLoginSupportLicenseErrorBody;

        // The body's {0} is the UserId of the set's first entry.
        await SendUserImportNotificationIfNeeded(() => userSpecificationSet.Errors.Any(e =>
                e.Source == "ValidatelicenseValidatableUserModelSetAgainstLicensingRulesAsync"
            ), subject, body, () => [userSpecificationSet[0].UserId]);
    }

    public async Task OnUserAdfsLoginImport(IList<string> userIdsWithLicensingErrors)
    {
        var subject = EmailMessages.UserImportLoginLicenseErrorSubject;
        var body = applicationLicense.IsProductivityModelEnabled
            ? EmailMessages.UserImportLoginTeamLicenseErrorBody
            : EmailMessages.UserImportLoginSupportLicenseErrorBody;

        // Unlike the ADFS import, this one lists every id, joined by FormatUserIdsForAdfsEmail.
        await SendUserImportNotificationIfNeeded(() => userIdsWithLicensingErrors.Any(), subject, body,
            () => [FormatUserIdsForAdfsEmail(userIdsWithLicensingErrors)]);
    }
}
