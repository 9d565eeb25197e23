using Obverel.Domain.Models;
using Obverel.Domain.Models.Mfa;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IClassicAuthenticationOtpInteractor {
    /// <param name="userNbr">Internal, numeric, database id for the user</param>
    /// <param name="userMfaSettings">inverse dependency so each bspoke client can define how they find the user's mfa settings</param>
    Task<ServiceLayerResponse> GenerateAndEmailOtpCode(int userNbr, MfaSettings userMfaSettings);

    /// <summary>
    /// Trigger the process of beginning MFA. This will continue to allow/retry sending an OTP while structuring
    /// an email body that will provide entry into the MFA OTP sigin process, and because we have numerous cases,
    /// it's important to send the right one based on scenario
    /// </summary>
    Task<ServiceLayerResponse> BeginMfaProcess(int userNbr);
}
