/*
 * Lists organization service contracts one page at a time for users holding the
 * ApplicationViewOrganizations claim. The method checks the claim, fills in default paging from
 * the "PageListSize" application parameter, queries the contracts repository and attaches paging
 * information. Any exception is logged and returned as a Failure info.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Organizations.Contracts.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Organization.ServiceContracts;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations.Contracts;

/// <summary>
/// Lists the service contracts of organizations for users who may view organizations.
/// </summary>
public class ListOrganizationContracts : IListOrganizationContracts
{
    private readonly IOrganizationContractsRepository _contractsRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ILogger<ListOrganizationContracts> _logger;

    public ListOrganizationContracts(
        IOrganizationContractsRepository contractsRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IApplicationParameterInteractor applicationParameterInteractor,
        ILogger<ListOrganizationContracts> logger)
    {
        _contractsRepository = contractsRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _applicationParameterInteractor = applicationParameterInteractor;
        _logger = logger;
    }

    public async Task<PagedServiceLayerResponse<OrganizationServiceContract>> List(
        OrganizationServiceContractFilter filter,
        IUserIds initiatingUser)
    {
        // The response starts with an empty list, so the Unauthorized and Failure responses still
        // carry a non-null Data.
        var response = new PagedServiceLayerResponse<OrganizationServiceContract>(new List<OrganizationServiceContract>());
        try
        {
            // A user without the claim gets Unauthorized before the filter is changed or the
            // repository is queried.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ApplicationViewOrganizations, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("You do not have permission to view organizations.");
            }

            // The page size is read on each call, through the cache by default. When
            // "PageListSize" is absent or does not parse as an int, 0 is passed as the default
            // size.
            filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0));
            var contracts = await _contractsRepository.GetPaged(filter);
            // Data is replaced with the fetched page, and the paging information uses the
            // repository's total count with the filter's paging.
            return response.SetData(contracts.Items).AddPagingInformation(contracts.TotalItems, filter);
        }
        catch (Exception ex)
        {
            // This is the static form of the LogAdapter extension, with the message before the
            // exception.
            LogAdapter.Error(_logger, "A problem occurred while listing organization contracts", ex);
            return response.AddInfo<Failure>("A problem occurred while listing organization contracts");
        }
    }
}
