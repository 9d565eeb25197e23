/*
 * Sends the notification for a submitted issue through the notification repository unless the
 * request asks to suppress emails. Any exception becomes an error response rather than being
 * rethrown, and is logged with the issue identifier.
 */
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Business.Issues.Notifications.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Notifications;

/// <summary>
/// Business interactor for supplying Issue submission notifications
/// </summary>
public class SubmitIssueNotificationInteractor : ISubmitIssueNotificationInteractor
{
    #region Private Fields

    private readonly ILogger<SubmitIssueNotificationInteractor> _logger;
    private readonly IIssueNotificationRepository _issueNotificationRepository;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public SubmitIssueNotificationInteractor(ILogger<SubmitIssueNotificationInteractor> logger, IIssueNotificationRepository issueNotificationRepository)
    {
        _logger = logger;
        _issueNotificationRepository = issueNotificationRepository;
    }

    #endregion
    /// <summary>
    /// Returns an empty response on success or suppression, so a caller can detect failure only
    /// through the Error info added in the catch block.
    /// </summary>
    public async Task<ServiceLayerResponse> Send(SubmitIssueNotificationRequest request, CancellationToken cancellationToken = default)
    {
        try
        {
            // Suppression skips the send entirely but still reports success.
            if (!request.ShouldSuppressEmailNotifications)
            {
                await _issueNotificationRepository.SendSubmitIssueNotification(request, cancellationToken);
            }

            return new ServiceLayerResponse();
        }
        catch (Exception ex)
        {
            // The issue identifier is logged as a structured property, and the response returned
            // to the caller carries no exception details.
            _logger.LogError(ex, "Error sending submit issue notification for issue {IssueIid}", request.IssueIid);

            return new ServiceLayerResponse()
                .AddInfo<Error>("An error occurred while sending the notification.");
        }
    }

}
