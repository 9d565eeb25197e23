/*
 * Base class for the notification classes: it builds CreateEmailNotification records and passes
 * them to the injected repository's Create method. Callers either give a User, whose Email becomes
 * the recipient, or give addresses directly as a sequence or as an already-joined string. Every
 * path goes through GenerateEmailMessage and then SendMessageAsync. SendMessageAsync drops any
 * record whose address is empty.
 */
using Obverel.Domain.Models.User;

using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models.Email.Notification;

namespace Obverel.Domain.Business.Notifications;

public abstract class EmailNotification(IEmailNotificationRepository emailNotificationRepository)
{
    /// <summary>
    /// Shared with subclasses so that they can reach the repository beyond the send helpers.
    /// </summary>
    protected readonly IEmailNotificationRepository EmailNotificationRepository = emailNotificationRepository;

    protected Task SendMessageToUserAsync(User user, string subject, string messageBody, int? issueNbr = null)
    {
        var createEmailNotification =
            GenerateEmailMessage(user.Id, GetEmailForUser(user), subject, messageBody, issueNbr);
        return SendMessageAsync(createEmailNotification);
    }

    /// <summary>
    /// Addresses are joined with ";", so ["a@x", "b@y"] becomes "a@x;b@y". An empty sequence joins
    /// to an empty string, so SendMessageAsync stores nothing.
    /// </summary>
    protected Task SendMessageToEmailsAsync(string userId, IEnumerable<string> emails, string subject,
        string messageBody, int? issueNbr = null)
    {
        var createEmailNotification =
            GenerateEmailMessage(userId, string.Join(";", emails), subject, messageBody, issueNbr);
        return SendMessageAsync(createEmailNotification);
    }

    /// <summary>
    /// The address string is used exactly as given, with no splitting or joining.
    /// </summary>
    protected Task SendMessageToEmailsAsync(string userId, string emails, string subject, string messageBody,
        int? issueNbr = null)
    {
        var createEmailNotification = GenerateEmailMessage(userId, emails, subject, messageBody, issueNbr);
        return SendMessageAsync(createEmailNotification);
    }

    protected static CreateEmailNotification GenerateEmailMessage(string userId, string email, string subject,
        string body, int? issueNbr)
    {
        return new CreateEmailNotification
        {
            ToUserID = userId,
            Body = body,
            Email = email,
            IssueNbr = issueNbr,
            Subject = subject
        };
    }

    /// <summary>
    /// The record reaches Create only when the IsNullOrEmpty extension rejects the address. Callers
    /// can therefore pass a missing address without checking it themselves.
    /// </summary>
    protected async Task SendMessageAsync(CreateEmailNotification message)
    {
        if (!message.Email.IsNullOrEmpty())
        {
            await EmailNotificationRepository.Create(message);
        }
    }

    private string GetEmailForUser(User user)
    {
        return user.Email;
    }
}
