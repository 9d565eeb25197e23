/*
 * Builds drop-down reference columns for the location import template from the organizations and
 * regions the user can retrieve. Each source is queried with a page size of 100. A column is added
 * only when the query succeeds and returns rows, and each option is formatted as "id - name".
 * Exceptions are logged and the columns built up to that point are returned, so the result may be
 * empty or hold only the organization column.
 */
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.Locations.Import.Interfaces;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Regions.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Location.Import;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Region;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Locations.Import
{
    public class LocationImportReferenceDataProvider : ILocationImportReferenceDataProvider, IReferenceDataProvider
    {
        private readonly IRegionsInteractor _regionsInteractor;
        private readonly IOrganizationInteractor _organizationInteractor;
        private readonly ILogger<LocationImportReferenceDataProvider> _logger;

        public LocationImportReferenceDataProvider(
            IRegionsInteractor regionsInteractor,
            IOrganizationInteractor organizationInteractor,
            ILogger<LocationImportReferenceDataProvider> logger)
        {
            _regionsInteractor = regionsInteractor;
            _organizationInteractor = organizationInteractor;
            _logger = logger;
        }

        public async Task<IEnumerable<ReferenceDataColumn>> GetReferenceDataColumns(IUserIds initiatingUser)
        {
            var referenceDataColumns = new List<ReferenceDataColumn>();
            try
            {
                // Requests a single page of up to 100 organizations for the current user.
                var organizationFilter = new OrganizationFilter
                {
                    PageSize = 100
                };
                var organizationResponse = await _organizationInteractor.Get(organizationFilter, initiatingUser);
                // The null-conditional Any() treats missing data the same as an empty list, and no
                // column is added in either case.
                if (organizationResponse.IsSuccess && organizationResponse.Data?.Any() == true)
                {
                    // For example, an organization with Id 3 and Name "North" becomes the option
                    // "3 - North".
                    var organizationOptions = organizationResponse.Data
                        .Select(o => $"{o.Id} - {o.Name}")
                        .ToArray();
                    // nameof ties the column key to the OrganizationId property, so the key
                    // changes if the property is renamed.
                    referenceDataColumns.Add(new ReferenceDataColumn(nameof(LocationForImport.OrganizationId), organizationOptions, "Organization ID"));
                }

                var regionFilter = new RegionFilter
                {
                    PageSize = 100
                };
                // Regions use the same page size of 100 through the regions interactor's Search
                // method.
                var regionResponse = await _regionsInteractor.Search(regionFilter, initiatingUser);
                if (regionResponse.IsSuccess && regionResponse.Data?.Any() == true)
                {
                    // Region options take their number from the Iid property; for example, Iid 2
                    // and Name "East" give "2 - East".
                    var regionOptions = regionResponse.Data
                        .Select(l => $"{l.Iid} - {l.Name}")
                        .ToArray();
                    referenceDataColumns.Add(new ReferenceDataColumn(nameof(LocationForImport.RegionId), regionOptions, "Region ID"));
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so template export goes on with whatever
                // columns were added before the failure.
                _logger.LogError(ex, "Error occurred while getting reference data columns for location import");
            }

            return referenceDataColumns;
        }
    }
}
