/*
 * Supplies the drop-down lists placed in the group import Excel template: one column of
 * departments and one of organizations, with each entry formatted as "Id - Name". Both lists are
 * fetched for the initiating user, and a column is added only when its lookup succeeds and returns
 * at least one row.
 */
using Obverel.Domain.Business.Departments.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Groups.Import
{
    public class GroupImportReferenceDataProvider(
        IDepartmentInteractor departmentInteractor,
        IOrganizationInteractor organizationInteractor,
        ILogger<GroupImportReferenceDataProvider> logger)
            : IGroupImportReferenceDataProvider
    {
        private readonly IDepartmentInteractor _departmentInteractor = departmentInteractor;
        private readonly IOrganizationInteractor _organizationInteractor = organizationInteractor;
        private readonly ILogger<GroupImportReferenceDataProvider> _logger = logger;

        /// <summary>
        /// Never throws. Any exception is logged and the columns gathered so far are returned, so
        /// if the organization call fails after departments loaded, the result holds only the
        /// department column.
        /// </summary>
        public async Task<IEnumerable<ReferenceDataColumn>> GetReferenceDataColumns(IUserIds initiatingUser)
        {
            List<ReferenceDataColumn> referenceDataColumns = [];

            try
            {
                // A single call with PageSize 100 is made for each list; no further pages are
                // requested.
                DepartmentFilter departmentFilter = new() { PageSize = 100 };
                PagedServiceLayerResponse<ViewDepartment> departmentResult = await _departmentInteractor.Search(departmentFilter, initiatingUser);
                if (departmentResult.IsSuccess && departmentResult.Data?.Any() == true)
                {
                    // For example, a department with Id 7 and Name Sales becomes "7 - Sales".
                    string[] departments = [.. departmentResult.Data!.Select(d => $"{d.Id} - {d.Name}")];
                    referenceDataColumns.Add(new ReferenceDataColumn("DepartmentId", departments, "Department"));
                }

                OrganizationFilter organizationFilter = new() { PageSize = 100 };
                PagedServiceLayerResponse<ExistingOrganization> organizationResult = await _organizationInteractor.Get(organizationFilter, initiatingUser);
                if (organizationResult.IsSuccess && organizationResult.Data?.Any() == true)
                {
                    string[] organizations = [.. organizationResult.Data!.Select(o => $"{o.Id} - {o.Name}")];
                    referenceDataColumns.Add(new ReferenceDataColumn("PrimaryOrganizationId", organizations, "Primary Organization"));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred while getting reference data columns for user import");
            }

            return referenceDataColumns;
        }
    }
}
