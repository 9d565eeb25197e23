using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Common.Threading;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors.O365.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;
using Message = Microsoft.Graph.Models.Message;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;
using Microsoft.Graph.Users.Item.SendMail;
using Microsoft.Graph.Users.Item.MailFolders.Item.Messages;

namespace Obverel.Services.Email.Common.Interactors.O365
{
    public class GraphApiInteractor : IGraphApiInteractor
    {
        private readonly ILogger<GraphApiInteractor> _logger;
        private readonly AsyncLazy<GraphServiceClient> _getGraphClient;

        private readonly string[] _emailProperties = new[]
        {
            "body",
            "subject",
            "id",
            "hasAttachments",
            "from",
            "bccRecipients",
            "sentDateTime",
            "sender",
            "toRecipients",
            "ccRecipients",
            "uniqueBody"
        };

        public GraphApiInteractor(ILogger<GraphApiInteractor> logger, IGraphServiceClientFactory graphServiceClientFactory, Guid? office365ApplicationId)
        {
            _logger = logger;
            _getGraphClient = new AsyncLazy<GraphServiceClient>(async () => {
                _logger.LogDebug("Creating the Microsoft Graph client.");
                return await graphServiceClientFactory.CreateClient(office365ApplicationId);
            });
        }

        public async Task<IEnumerable<string>> GetUnreadEmailIds(string apiUserId)
        {
            try
            {
                var graphServiceClient = await _getGraphClient;

                _logger.LogTrace("Getting unread messages from the server.");

                var inboxMessages = graphServiceClient.Users[apiUserId].MailFolders["inbox"].Messages;
                var unreadMessages = await inboxMessages.GetAsync(request =>
                                                                         {
                                                                             request.QueryParameters.Filter = "isRead eq false";
                                                                             request.QueryParameters.Select = new[] { "id" };
                                                                             request.QueryParameters.Orderby = new[] { "receivedDateTime" };
                                                                         });

                var resultIds = unreadMessages.Value.Select(e => e.Id);

                var remainingUnreadMessages = await GetUnreadEmailIdsPaged(inboxMessages, unreadMessages.OdataNextLink);

                return resultIds.Union(remainingUnreadMessages);
            }
            catch (ODataError graphAPIResourceException) when (graphAPIResourceException.Error?.Code == "ResourceNotFound")
            {
                _logger.LogError("({0}) - {1}", graphAPIResourceException.Error.Code, graphAPIResourceException.GetAllExceptionMessages());

                throw new ServerNotFoundException("User does not have an email box", graphAPIResourceException);
            }
            catch (ODataError graphAPIGeneralException) when (graphAPIGeneralException.Error?.Code == "generalException")
            {
                _logger.LogError("({0}) - {1}", graphAPIGeneralException.Error.Code, graphAPIGeneralException.GetAllExceptionMessages());

                if (graphAPIGeneralException.InnerException?.InnerException?.Message?.Contains("tenant ID") == true)
                {
                    throw new MailServerAuthenticationException("Invalid Tenant ID", graphAPIGeneralException);
                }

                if (graphAPIGeneralException.InnerException?.InnerException?.Message?.Contains("wrong tenant") == true)
                {
                    throw new MailServerAuthenticationException("Invalid Client ID", graphAPIGeneralException);
                }

                throw new MailServerAuthenticationException("Invalid Client ID, Tenant ID, or Client Secret", graphAPIGeneralException);
            }
            catch (Exception ex)
            {
                throw new MailServerAuthenticationException("Invalid Client ID, Tenant ID, or Client Secret", ex);
            }
        }

        public async Task<IEnumerable<string>> GetUnreadEmailIdsPaged(MessagesRequestBuilder mailFolderMessagesRequestBuilder, string nextPageLink)
        {
            var result = new List<string>();

            while (nextPageLink != null)
            {
                var unreadMessages = await mailFolderMessagesRequestBuilder.WithUrl(nextPageLink).GetAsync();
                result.AddRange(unreadMessages.Value.Select(e => e.Id));
                nextPageLink = unreadMessages.OdataNextLink;
            }

            return result;
        }

        public async Task<Message> GetInboxMessageById(string apiUserId, string messageId)
        {
            var graphServiceClient = await _getGraphClient;

            _logger.LogTrace($"Retrieving message `{messageId}` from the server.");

            var message = await graphServiceClient.Users[apiUserId].Messages[messageId].GetAsync(request =>
                                                                               {
                                                                                   request.QueryParameters.Select = _emailProperties;
                                                                                   request.QueryParameters.Expand = new[] { "attachments" };
                                                                               });

            return message;
        }

        public async Task<IList<Microsoft.Graph.Models.Attachment>> GetAttachmentsForMessage(string apiUserId, string messageId)
        {
            var graphServiceClient = await _getGraphClient;

            _logger.LogTrace($"Getting attachments for message `{messageId}`");

            var attachmentsRequestBuilder = graphServiceClient.Users[apiUserId].Messages[messageId].Attachments;
            var attachments = await attachmentsRequestBuilder.GetAsync();
            var attachmentsList = attachments.Value.ToList();

            while (attachments.OdataNextLink != null)
            {
                attachments = await attachmentsRequestBuilder.WithUrl(attachments.OdataNextLink).GetAsync();
                attachmentsList.AddRange(attachments.Value);
            }

            return attachmentsList;
        }

        public async Task<Stream> GetAttachmentData(string apiUserId, string messageId, string attachmentId)
        {
            var graphServiceClient = await _getGraphClient;

            _logger.LogTrace($"Getting attachment data for message `{messageId}`");
            var attachmentRequestBuilder = graphServiceClient.Users[apiUserId].Messages[messageId].Attachments[attachmentId];
            var attachmentContentRequest = attachmentRequestBuilder.ToGetRequestInformation();
            attachmentContentRequest.URI = new Uri(attachmentContentRequest.URI.AbsoluteUri + "/$value");
            return await graphServiceClient.RequestAdapter.SendPrimitiveAsync<Stream>(attachmentContentRequest, cancellationToken: default(CancellationToken));
        }

        public async Task SendMessage(string sendingApiUserId, Message message, CancellationToken cancellationToken)
        {
            var graphServiceClient = await _getGraphClient;
            _logger.LogTrace($"Sending message:\n\tSubject: {message?.Subject ?? "<No Subject>"}\n\tTo: {string.Join(", ", message?.ToRecipients?.Select(m => m.EmailAddress.Address) ?? Enumerable.Empty<string>())}");

            await graphServiceClient.Users[sendingApiUserId].SendMail.PostAsync(new SendMailPostRequestBody { Message = message }, cancellationToken: cancellationToken);
        }

        public async Task<string> GetUserIdByMailAddress(string mailAddress)
        {
            var graphServiceClient = await _getGraphClient;
                        
            _logger.LogTrace($"Attempting retrieval of Microsoft Graph User Id based on email address `{mailAddress}`.");

            var users = (await graphServiceClient.Users.GetAsync(request =>
            {
                request.QueryParameters.Filter = $"mail eq '{mailAddress?.Replace("'", "''")}'";
                request.QueryParameters.Select = new[] { "id" };
            }))?.Value;

            if (users == null || users.Count == 0)
            {
                throw new Exception("User not found");
            }

            var userId = users.First().Id;

            _logger.LogDebug("Found user with id: {0} for email {1}", userId, mailAddress);

            return userId;
        }

        public async Task HandleProcessedEmail(string apiUserId, string messageId, bool shouldDeleteAfterProcessing = false)
        {
            var graphServiceClient = await _getGraphClient;

            if (shouldDeleteAfterProcessing)
            {
                _logger.LogTrace($"Deleting message `{messageId}` from the server.");
                await graphServiceClient.Users[apiUserId].Messages[messageId].DeleteAsync();
            }
            else
            {
                _logger.LogTrace($"Setting message `{messageId}` read status to true.");

                var updatedMessage = new Message()
                {
                    IsRead = true
                };

                await graphServiceClient.Users[apiUserId].Messages[messageId].PatchAsync(updatedMessage);
            }
        }
    }
}
