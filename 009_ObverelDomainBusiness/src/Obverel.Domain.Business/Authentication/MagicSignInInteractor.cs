/*
 * Emails a passwordless sign-in link to a user identified by id or email address. SendLoginEmail
 * checks two application parameters first, then resolves the user, skips repeat requests made
 * within a minute, revokes the user's prior token, stores a new GUID token with an expiry, and
 * sends an HTML email through the first mail server. Configuration errors and caught exceptions
 * become error responses. Every other path returns the same successful response, whether or not a
 * user was found or an email was sent. GenerateAndSendEmail rethrows its exceptions so that
 * SendLoginEmail's catch turns them into the error response.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Models;
using static Obverel.Domain.Common.Globals.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authentication;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Authentication;

/// <summary>
/// Holds no per-request state; each call to SendLoginEmail reads parameters, repositories and the
/// clock afresh.
/// </summary>
public class MagicSignInInteractor : IMagicSignInInteractor
{
    private readonly IUserRepository _userRepository;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IPasswordlessLoginRepository _passwordlessLoginRepository;
    private readonly IOutgoingEmailInteractor _outgoingEmailInteractor;
    private readonly ISmtpInteractorFactory _smtpInteractorFactory;
    private readonly IDateInteractor _dateInteractor;
    private readonly IAttachmentIOWrapper _attachmentIoWrapper;
    private readonly IFileSystemWrapper _fileSystemWrapper;
    private readonly ILogger<MagicSignInInteractor> _logger;

    public MagicSignInInteractor(
        IUserRepository userRepository,
        IApplicationParameterInteractor parameterInteractor,
        IPasswordlessLoginRepository passwordlessLoginRepository,
        IOutgoingEmailInteractor outgoingEmailInteractor,
        ISmtpInteractorFactory smtpInteractorFactory,
        IDateInteractor dateInteractor,
        IAttachmentIOWrapper attachmentIoWrapper,
        IFileSystemWrapper fileSystemWrapper,
        ILogger<MagicSignInInteractor> logger
    )
    {
        _userRepository = userRepository;
        _parameterInteractor = parameterInteractor;
        _passwordlessLoginRepository = passwordlessLoginRepository;
        _outgoingEmailInteractor = outgoingEmailInteractor;
        _smtpInteractorFactory = smtpInteractorFactory;
        _dateInteractor = dateInteractor;
        _attachmentIoWrapper = attachmentIoWrapper;
        _fileSystemWrapper = fileSystemWrapper;
        _logger = logger;
    }

    /// <summary>
    /// Returns an Error only when sign-in by link is not configured or an exception occurs;
    /// isMobile only adds a flag to the link's query string.
    /// </summary>
    public async Task<ServiceLayerResponse<MagicSignInRequestResponse>> SendLoginEmail(string userIdOrEmail, bool isMobile)
    {
        var serviceLayerResponse = CheckForPasswordlessLoginConfigured();
        if (serviceLayerResponse.HasErrors)
        {
            _logger.LogDebug(
                "User '{userIdOrEmail}' has requested a Magic Link be sent to their email but the service is not configured. {ErrorDescription}",
                userIdOrEmail, serviceLayerResponse.Information[0].Description);
            return serviceLayerResponse;
        }

        var user = await GetUser(userIdOrEmail);
        if (user == null)
        {
            _logger.LogDebug(
                "User '{userIdOrEmail}' has requested a Magic Link be sent to their email but the user could not be found.",
                userIdOrEmail);
            // An unknown user gets the same success response as a real one, so the response does
            // not reveal which accounts exist.
            return serviceLayerResponse.AddData(new MagicSignInRequestResponse { WasSuccessful = true });
        }

        try
        {
            var tokenToCheck = await _passwordlessLoginRepository.GetUnexpiredByUserId(user.Id);
            // Throttles requests: a token created 45 seconds ago is at or after "now minus one
            // minute", so no new email is sent; one created 90 seconds ago falls through and is
            // replaced.
            if (tokenToCheck != null && tokenToCheck.CreatedDateUtc >= _dateInteractor.GetUtcNow().AddMinutes(-1))
            {
                _logger.LogDebug(
                    "User '{userId}' has requested a Magic Link be sent to their email but one was already sent less than a minute ago.",
                    user.Id);
                return serviceLayerResponse.AddData(new MagicSignInRequestResponse { WasSuccessful = true });
            }

            var toUserEmailAddress = user.Email?.Split([',', ';']).Select(e => e.Trim()).FirstOrDefault(email => email.Length > 1);
            // All four conditions must hold, including an authentication type equal to 1;
            // otherwise nothing is stored or sent, yet success is still returned.
            if (!string.IsNullOrWhiteSpace(toUserEmailAddress) && user.IsActive && user.CanLogin && user.AuthenticationType == 1)
            {
                // The old token is revoked before the new one is created, so the earlier link is
                // not left usable alongside the new one.
                await _passwordlessLoginRepository.RevokeToken(user.Id);
                var expirationDateUtc = CalculateExpirationDateUtc();

                var token = Guid.NewGuid();

                // The record is keyed by UserNumber, not Id; the returned MagicSignIn supplies the
                // token that goes into the link.
                var magicSignIn = await _passwordlessLoginRepository.CreateForMagicSignIn(new CreateMagicSignIn
                {
                    UserIid = user.UserNumber,
                    Token = token,
                    ExpirationDateUtc = expirationDateUtc
                });
                // Any exception thrown while sending propagates to the catch below, after the new
                // token has already been stored.
                await GenerateAndSendEmail(magicSignIn, user, isMobile);
                _logger.LogDebug("User '{userId}' ({userDisplayName}) has been sent a Magic Link be sent to their email.", user.Id,
                    user.DisplayName);
            }
            else
            {
                _logger.LogDebug(
                    "User '{userId}' ({userDisplayName}) has requested a Magic Link be sent to their email, but the user is either inactive, cannot login, not Obverel authenticated, or doesn't have an email address configured.",
                    user.Id, user.DisplayName);
            }

            return new ServiceLayerResponse<MagicSignInRequestResponse>().AddData(new MagicSignInRequestResponse { WasSuccessful = true });
        }
        catch (Exception e)
        {
            // Logs the full exception but gives the caller only a generic error message.
            _logger.LogError(e, e.Message);
            return serviceLayerResponse.AddInfo<Error>("Something went wrong sending Magic Sign In email");
        }
    }

    /// <summary>
    /// Looks up by id first and falls back to an email search only when the input contains '@'; it
    /// returns null unless exactly one user matches.
    /// </summary>
    private async Task<User> GetUser(string userIdOrEmail)
    {
        var user = await _userRepository.GetById(userIdOrEmail);
        if (user == null && userIdOrEmail.Contains('@'))
        {
            // User does not have a persistent id and email address looks possible, lets check email
            var emailUsers = (await _userRepository.Get(new UserFilter
            {
                Email = new StringFilter
                {
                    Type = StringMatchType.Contains,
                    Values = [userIdOrEmail]
                },
                RecordType = new StringFilter
                {
                    Type = StringMatchType.Exact,
                    Values = ["User"]
                },
                IsActive = new BooleanFilter
                {
                    Type = BooleanMatchType.Exact
                },
                CanLogin = new BooleanFilter
                {
                    Type = BooleanMatchType.Exact
                },
                AuthenticationType = new IntFilter
                {
                    Type = IntMatchType.Exact,
                    Values = [1]
                }
            })).ToList();
            emailUsers = emailUsers.Where(u => u.Email.ToLowerInvariant().Split([',', ';']).FirstOrDefault() == userIdOrEmail.ToLowerInvariant()).ToList();

            // Zero or several matches leave user null, so a shared address never picks an account
            // at random.
            if (emailUsers.Count == 1)
            {
                // only act on this user if a single record was found
                user = emailUsers.First();
            }
        }

        return user;
    }

    /// <summary>
    /// Both parameters default to false, so a missing setting counts as disabled. When neither is
    /// set, only the outgoing-email message is added.
    /// </summary>
    private ServiceLayerResponse<MagicSignInRequestResponse> CheckForPasswordlessLoginConfigured()
    {
        var serviceLayerResponse = new ServiceLayerResponse<MagicSignInRequestResponse>();
        var outgoingEmailIsConfigured = _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
            ApplicationParameter.AplHasOutgoingEmailConfigured, false, false
        );
        var passwordlessLoginEnabled = _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
            ApplicationParameter.AplAllowPasswordlessLogin, false, false
        );
        if (!outgoingEmailIsConfigured)
        {
            serviceLayerResponse.AddInfo<Error>("Outgoing Email is not configured.  Passwordless Login requires Outgoing Email.");
        }
        else if (!passwordlessLoginEnabled)
        {
            serviceLayerResponse.AddInfo<Error>("Passwordless Login is not enabled.");
        }

        return serviceLayerResponse;
    }

    /// <summary>
    /// The expiry defaults to 15 minutes when the parameter is absent; with that default, a request
    /// made now expires 15 minutes later by the same clock.
    /// </summary>
    private DateTime CalculateExpirationDateUtc()
    {
        var minutesTillExpiration = _parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
            ApplicationParameter.AplMagicSignInLinkExpirationInMinutes, 15
        );
        return _dateInteractor.GetUtcNow().AddMinutes(minutesTillExpiration);
    }

    private async Task GenerateAndSendEmail(MagicSignIn magicSignIn, User user, bool isMobile)
    {
        try
        {
            // Uses the first mail server and forces HTML formatting on it, since the body built
            // below is HTML.
            var serviceInfo = await _outgoingEmailInteractor.GetFirstOrDefaultMailServer();
            serviceInfo.ShouldUseHTMLEmailBodyFormatting = true;
            // The SMTP implementation is chosen by the server's type.
            var smtpInteractor = _smtpInteractorFactory.GetSmtpInteractor(serviceInfo.ServerType);

            // Here the length test runs before the trim, so the first entry longer than one
            // character is chosen and then trimmed.
            var toUserEmailAddress = user.Email?.Split([',', ';']).FirstOrDefault(email => email.Length > 1)?.Trim();
            var clientBaseUrl = _parameterInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.AplClientBaseURL);
            var obverelHelpDeskName = _parameterInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.AplObverelHelpDeskName);
            // The base URL is prepended with no separator, so it must end in '/'. A base of "X/"
            // gives "X/core/login?token=<guid>", with "&isMobile=true" appended only for mobile.
            var magicSignInUrl = $"{clientBaseUrl}core/login?token={magicSignIn.Token}{(isMobile ? "&isMobile=true" : "")}";
            var subject = $"Your Magic Link for {obverelHelpDeskName}";
            var messageBody = GenerateEmailBody(user, magicSignInUrl);

            // The header and footer images are listed in the same order as the body's cid:inline-0
            // and cid:inline-1 references.
            var embeddedEmailImagesFolderPath = _attachmentIoWrapper.GetEmbeddedEmailImagesFolderPath();
            var magicHeaderImagePath = Path.Combine(embeddedEmailImagesFolderPath, "magic-header.png");
            var magicFooterImagePath = Path.Combine(embeddedEmailImagesFolderPath, "magic-footer.png");
            var result = await smtpInteractor.SendIndividualEmailAndWaitForStatus(serviceInfo,
                new OutgoingEmailMessage
                {
                    Subject = subject,
                    MessageBody = messageBody,
                    ToEmailAddress = toUserEmailAddress,
                    MessageID = 0,
                    EmailSenderName = serviceInfo.MailSenderFromName,
                    EmailSenderAddress = serviceInfo.MailSenderEmailAddress,
                    InlineAttachments = new List<IAttachment>
                    {
                        new GenericAttachment
                        {
                            // The image bytes are read from disk each time an email is built; a
                            // missing file throws and is rethrown below.
                            DisplayFileName = "magic-header.png",
                            FullPath = magicHeaderImagePath,
                            Contents = _fileSystemWrapper.GetFileBytes(magicHeaderImagePath)
                        },
                        new GenericAttachment
                        {
                            DisplayFileName = "magic-footer.png",
                            FullPath = magicFooterImagePath,
                            Contents = _fileSystemWrapper.GetFileBytes(magicFooterImagePath)
                        }
                    }
                }, CancellationToken.None);

            // A failed send status is only logged, not thrown, so the caller still gets success
            // and the stored token remains valid.
            if (!result.IsSuccessfulResult)
            {
                _logger.LogError(
                    $"{nameof(ISmtpInteractor)}.{nameof(smtpInteractor.SendIndividualEmailAndWaitForStatus)} return a non-success response with the message '{result.Message}'");
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.Message);
            // Rethrows after logging so that SendLoginEmail's catch produces the error response.
            throw;
        }
    }

    /// <summary>
    /// The display name is HTML-encoded, while the href uses the raw URL. The copy-paste text is
    /// encoded and then split into spans at each '/' and '.': "a.b/c" becomes
    /// &lt;span&gt;a&lt;/span&gt;&lt;span&gt;.b&lt;/span&gt;&lt;span&gt;/c&lt;/span&gt;.
    /// </summary>
    private string GenerateEmailBody(User user, string magicSignInUrl)
    {
        return $"""

                <div style="font-family: Arial, sans-serif; font-size: 1.25em; margin: auto; width: 576px; margin-top: 20px; margin-bottom:20px; padding: 10px; padding-bottom: 5px; border: 1px solid black; border-radius: 5px;">
                    <img alt="Your Magic Sign In Link" src="cid:inline-0" />
                    <div style="width: 100%; padding-top: 20px; padding-bottom: 80px;">
                        <p style="margin-left: 20px;">Hello {System.Net.WebUtility.HtmlEncode(user.DisplayName)},</p>
                        <p style="margin-left: 20px;">You requested a Magic Link for signing in to your site.  Click the button below to sign in!</p>
                        <div style="width:100%; text-align: center;">
                            <a href="{magicSignInUrl}" style="display: inline-block; width: 150px; padding: 8px 20px; background-color: #00C1F9; color: #fff; text-decoration: none; border-radius: 15px;">Magic Link</a>
                        </div>
                        <div style="font-size: 0.8em; margin-left: 20px; margin-right: 20px; word-break: break-all; margin-top: 50px;">
                            <div style="margin-bottom: 10px;">Or, copy and paste this link in your browser:</div>
                            <span>{System.Net.WebUtility.HtmlEncode(magicSignInUrl).Replace("/", "</span><span>/").Replace(".", "</span><span>.")}</span>
                        </div>
                    </div>
                    <img alt="Powered by Obverel" title="Powered by Obverel" src="cid:inline-1"/>
                </div>
                            
                """;
    }
}
