/*
 * Declares passwordless and magic sign-in token storage: creating Guid tokens with an expiry,
 * revoking tokens for a user or every expired token, and resolving a token to a nullable user id.
 */
using Obverel.Domain.Models.Authentication;

namespace Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;

public interface IPasswordlessLoginRepository
{
    Task<Guid> CreateToken(PasswordlessLoginBase data, Guid token, DateTime expirationDate);
    Task RevokeToken(string userId);
    Task RevokeExpiredTokens();
    Task<string?> GetUserIdForToken(Guid token);
    Task<MagicSignIn?> GetUnexpiredByUserId(string userId);
    Task<MagicSignIn> CreateForMagicSignIn(CreateMagicSignIn magicSignIn);
}
