/*
 * Declares login from a raw token, with a mobile flag, and returns a string result.
 */
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IPasswordlessLoginInteractor {
    Task<ServiceLayerResponse<string>> Login(string rawToken, bool isMobile);
}
