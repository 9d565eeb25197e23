/*
 * Serves restriction lookups behind a permission check: Search validates a caller-supplied filter
 * and returns one page from the repository, while GetAll queries the repository once per
 * restricted entity type and concatenates everything it finds. Both methods first ask the claims
 * authorizer whether the user holds the QueryListOfRestrictions claim and stop with an
 * Unauthorized result if not. Any exception, including one from the authorizer, is logged and
 * turned into a Failure response instead of propagating.
 */
using FluentValidation;

using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Restrictions.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Restrictions;

using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Restrictions;

public class GetRestrictionsInteractor : IGetRestrictionsInteractor
{
    private readonly ILogger<GetRestrictionsInteractor> _logger;
    private readonly IRestrictionsRepository _restrictionsRepository;
    private readonly IValidator<RestrictionFilter> _restrictionValidator;
    private readonly IClaimsAuthorizer _authorizer;

    public GetRestrictionsInteractor(ILogger<GetRestrictionsInteractor> logger, IRestrictionsRepository restrictionsRepository, IValidator<RestrictionFilter> restrictionValidator, IClaimsAuthorizer authorizer)
    {
        _logger = logger;
        _restrictionsRepository = restrictionsRepository;
        _restrictionValidator = restrictionValidator;
        _authorizer = authorizer;
    }

    /// <summary>
    /// The repository is reached only when the filter passes validation; otherwise the response is
    /// returned with the validator's messages and no data.
    /// </summary>
    public async Task<PagedServiceLayerResponse<Restriction>> Search(RestrictionFilter filter, string initiatingUserId, CancellationToken cancellationToken =default)
    {
        try
        {
            var isUserAuthorized = await _authorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.QueryListOfRestrictions, initiatingUserId);

            if (!isUserAuthorized)
            {
                return new PagedServiceLayerResponse<Restriction>().AddInfo<Unauthorized>("User is unauthorized to view restrictions");
            }

            var response = new PagedServiceLayerResponse<Restriction>();
            await response.AddValidationAsync(_restrictionValidator, filter);
            if (response.IsSuccess)
            {
                var results = await _restrictionsRepository.Search(filter, cancellationToken);
                // Paging metadata is built from the repository's total item count and the page
                // settings held by the filter.
                response
                    .AddPagingInformation(results.TotalItems, filter)
                    .SetData(results);               
            }

            return response;
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, "A problem occurred while retrieving restrictions", e);
            return new PagedServiceLayerResponse<Restriction>().AddInfo<Failure>("A problem occurred while retrieving restrictions");

        }
    }

    public async  Task<ServiceLayerResponse<IEnumerable<Restriction>>> GetAll(string initiatingUserId, CancellationToken cancellationToken=default)
    {
        try
        {
            var isUserAuthorized = await _authorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.QueryListOfRestrictions, initiatingUserId);

            if (!isUserAuthorized)
            {
                return new PagedServiceLayerResponse<Restriction>().AddInfo<Unauthorized>("User is unauthorized to view restrictions");
            }

            var restrictions = new List<Restriction>();

            // One repository query is made for each name Enum.GetNames returns, so an enum with
            // four members costs four round trips. Results are appended in that order, and a type
            // with no matches adds nothing.
            foreach(var restrictionEntity in Enum.GetNames(typeof(RestrictedEntityType)))
            {
                Enum.TryParse(restrictionEntity, out RestrictedEntityType restrictedEntity);
                // The filter is built here rather than passed in, so it skips the validator. Each
                // query asks for page 1 with up to 10000 rows, sorted ascending by restriction.
                var restrictionFilter = new RestrictionFilter { EntityType = restrictedEntity, Sort = new Sort<RestrictionSortOptions>(RestrictionSortOptions.Restriction, SortDirection.Ascending), PageNumber = 1, PageSize = 10000 };
                var results = await _restrictionsRepository.Search(restrictionFilter, cancellationToken);
                if(results.Items.Any())
                {
                    restrictions.AddRange(results.Items);
                }
            }
            // No paging information is attached: the data is the flat list collected above, which
            // is empty when no type had matches.
            return new ServiceLayerResponse<IEnumerable<Restriction>>().SetData(restrictions);
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, "A problem occurred while retrieving restrictions", e);
            return new ServiceLayerResponse<IEnumerable<Restriction>>().AddInfo<Failure>("A problem occurred while retrieving restrictions");
        }
    }

}
