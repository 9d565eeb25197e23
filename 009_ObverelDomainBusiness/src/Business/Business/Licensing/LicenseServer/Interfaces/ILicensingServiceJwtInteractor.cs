/*
 * Declares decoding encoded JWT strings from the licensing service into authorize or details
 * response models.
 */
using Obverel.Domain.Business.Licensing.LicenseServer.Models;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;

public interface ILicensingServiceJwtInteractor
{
    AuthorizeResponseDetails GetDecodedAuthorizeResponse(string encodedJwt);
    
    DetailsResponseDetails GetDecodedDetailsResponse(string encodedJwt);
}
