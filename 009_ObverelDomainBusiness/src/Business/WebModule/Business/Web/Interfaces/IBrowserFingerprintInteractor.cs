/*
 * Declares a synchronous, parameterless call that returns a BrowserFingerprint from the Mfa
 * models.
 */
using Obverel.Domain.Models.Mfa;

namespace Obverel.Domain.Business.Web.Interfaces;

public interface IBrowserFingerprintInteractor
{
    BrowserFingerprint GetFingerprint();
}
