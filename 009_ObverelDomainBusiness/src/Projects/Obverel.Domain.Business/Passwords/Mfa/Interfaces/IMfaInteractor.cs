/*
 * Declares asynchronous multi-factor operations keyed mostly by a string user id, each wrapping
 * its result in a ServiceLayerResponse; login info can also be fetched by an int user number.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Mfa;

namespace Obverel.Domain.Business.Passwords.Mfa.Interfaces;

public interface IMfaInteractor
{
    Task<ServiceLayerResponse<MfaLoginInfo>> GetMfaLoginInfo(string userId);
    
    Task<ServiceLayerResponse<MfaLoginInfo>> GetMfaLoginInfo(int userNbr);
    
    Task<ServiceLayerResponse<UserMfaSummary>> GetMfaSettings(string userId, IUserIds initiatingUser);
    
    Task<ServiceLayerResponse<bool>> IsMfaNeeded(string userId, BrowserFingerprint userIpAddress);
    
    /// <summary>
    /// Unlike GetMfaSettings, the initiating user arrives here as a string id rather than an
    /// IUserIds.
    /// </summary>
    Task<ServiceLayerResponse> UpdateStickyMfa(string userId, BrowserFingerprint userFingerprint, bool shouldRemember, string initiatingUserId);
}
