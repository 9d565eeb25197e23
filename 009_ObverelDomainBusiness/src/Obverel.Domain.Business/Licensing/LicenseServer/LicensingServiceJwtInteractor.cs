/*
 * Verifies and decodes the RS256-signed JWTs returned by the licensing service, using a public key
 * loaded from embedded resources on every call. Decoding failures become
 * InvalidLicensingServiceResponseException, with the original exception kept as the inner
 * exception.
 */
using System;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.LicenseServer.Exceptions;
using Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using JWT.Algorithms;
using JWT.Builder;
using System.Security.Cryptography;

namespace Obverel.Domain.Business.Licensing.LicenseServer;

public class LicensingServiceJwtInteractor : ILicensingServiceJwtInteractor
{
    private readonly IEmbeddedResources _embeddedResources;
    private readonly IRsaWrapper _rsaWrapper;

    public LicensingServiceJwtInteractor(IEmbeddedResources embeddedResources, IRsaWrapper rsaWrapper)
    {
        _embeddedResources = embeddedResources;
        _rsaWrapper = rsaWrapper;
    }

    public AuthorizeResponseDetails GetDecodedAuthorizeResponse(string encodedJwt)
    {
        // The key import sits outside the try, so a failure loading or importing the key
        // propagates unwrapped, unlike in GetDecodedDetailsResponse.
        var rsa = _rsaWrapper.ImportPublicKey(_embeddedResources.GetPublicKey());

        try
        {
            // MustVerifySignature makes decoding fail unless the RS256 signature matches the
            // imported key, so an altered payload never becomes the result.
            var jwt = JwtBuilder.Create()
                .WithAlgorithm(new RS256Algorithm(rsa))
                .MustVerifySignature()
                .Decode<AuthorizeResponseDetails>(encodedJwt);

            return jwt;
        }
        catch (Exception e)
        {
            throw new InvalidLicensingServiceResponseException(
                "Unable to validate licensing service authorization response.",
                e
            );
        }
    }

    public DetailsResponseDetails GetDecodedDetailsResponse(string encodedJwt)
    {
        try
        {
            // Key import is inside the try here, so its failures are wrapped too.
            var rsa = _rsaWrapper.ImportPublicKey(_embeddedResources.GetPublicKey());

            var jwt = JwtBuilder.Create()
                .WithAlgorithm(new RS256Algorithm(rsa))
                .MustVerifySignature()
                .Decode<DetailsResponseDetails>(encodedJwt);

            return jwt;
        }
        catch (Exception e)
        {
            throw new InvalidLicensingServiceResponseException(
                "Unable to validate licensing service details response.",
                e
            );
        }
    }
}
