/*
 * Declares asynchronous producers of one-time codes, TOTP keys and backup codes, plus a TOTP code
 * check against a Guid key id.
 */
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Passwords.Mfa.Interfaces;

public interface IOtpGenerator
{
    Task<ServiceLayerResponse<NewOtpResponse>> GenerateOtp(int userNbr);
    Task<ServiceLayerResponse<NewTotpKeyResponse>> GenerateTotpKey();
    Task<ServiceLayerResponse<IEnumerable<string>>> GenerateBackupCodes(int userNbr);
    Task<ServiceLayerResponse<bool>> ValidateTotpCode(Guid keyId, string code);
}
