/*
 * Declares the reset token lifecycle: create a token for a user number and context, look up the
 * latest valid token by its Guid (which may return null), and clear it.
 */
using Obverel.Domain.Business.Authentication.Passwords.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Authentication.Passwords.Interfaces;

public interface IResetTokenManager {
    Task<ViewUserResetToken> CreatePasswordResetTokenForUser(int userNbr, ResetTokenContext context);

    Task<ViewUserResetToken?> GetLatestValidResetTokenOrDefaultAsync(Guid resetToken);

    Task ClearTokenAsync(ViewUserResetToken token);
}
