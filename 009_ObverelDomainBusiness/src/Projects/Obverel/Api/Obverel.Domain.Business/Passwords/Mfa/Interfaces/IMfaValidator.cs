/*
 * Declares a full code check by user id and BrowserFingerprint, and a bare bool email-code check
 * against given MfaSettings.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Mfa;

namespace Obverel.Domain.Business.Passwords.Mfa.Interfaces;

public interface IMfaValidator
{
    Task<ServiceLayerResponse<bool>> Validate(string userId, string mfaCode, BrowserFingerprint browserFingerprint);
    Task<bool> ValidateEmail(string mfaCode, MfaSettings mfaSettings);
}
