/*
 * Declares sending a sign-in email to a user id, with a flag for mobile requests, and returns a
 * request response.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authentication;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IMagicSignInInteractor {
    Task<ServiceLayerResponse<MagicSignInRequestResponse>> SendLoginEmail(string userId, bool isMobile);
}
