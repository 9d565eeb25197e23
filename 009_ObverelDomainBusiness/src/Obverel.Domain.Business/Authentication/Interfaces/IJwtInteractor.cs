/*
 * Declares creation and validation of signed tokens. A created token carries an expiration, a user
 * name, a session id and an MFA waiting state, and both creation and validation need the signing
 * key.
 */
using Obverel.Domain.Business.Authentication.Models;
using Obverel.Domain.Business.Authorization;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IJwtInteractor {
    string CreateToken(
        DateTime expirationDateUtc, string userName, string sessionId, WaitingForMfa isWaitingForMfa, string signingKey);
    ValidationResult ValidateToken(string token, string signingKey);
    string GetCookieName();
}
