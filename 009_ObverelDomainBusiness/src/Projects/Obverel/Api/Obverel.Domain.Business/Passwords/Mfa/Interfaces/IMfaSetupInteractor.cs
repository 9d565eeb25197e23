/*
 * Declares asynchronous steps for setting up and removing multi-factor methods on a target user
 * id, each also taking the initiating user's ids. TOTP validation takes a Guid key id alongside
 * the code, while email validation takes only the code. Backup codes come back as plain strings.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Passwords.Mfa.Interfaces;

public interface IMfaSetupInteractor
{
    Task<ServiceLayerResponse<NewTotpKeyResponse>> StartTotpSetup(string userId, IUserIds initiatingUser);
    
    Task<ServiceLayerResponse<bool>> ValidateTotpCodeForSetup(string userId, string code, Guid keyId, IUserIds initiatingUser);
    
    Task<ServiceLayerResponse<IEnumerable<string>>> GenerateBackupCodes(string userId, IUserIds initiatingUser);

    Task<ServiceLayerResponse> EnableEmailMfa(string userId, IUserIds initiatingUser);
    
    Task<ServiceLayerResponse<bool>> ValidateEmailOtpCodeForSetup(string userId, string code, IUserIds initiatingUser);

    Task<ServiceLayerResponse> RemoveMfa(string userId, IUserIds initiatingUser);

}
