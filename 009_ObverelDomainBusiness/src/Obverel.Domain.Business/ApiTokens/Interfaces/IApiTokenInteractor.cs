/*
 * Creates, pages through and revokes API tokens by ID, each call on behalf of a given user and
 * wrapped in a service-layer response.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Api;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ApiTokens.Interfaces
{
    public interface IApiTokenInteractor
    {
        Task<ServiceLayerResponse<CreatedApiToken>> Create(ApiTokenCreate tokenToCreate, IUserIds user);

        Task<PagedServiceLayerResponse<ApiToken>> GetPaged(ApiTokenFilter filter, IUserIds user);

        Task<ServiceLayerResponse> Revoke(Guid tokenId, IUserIds user);
    }
}
