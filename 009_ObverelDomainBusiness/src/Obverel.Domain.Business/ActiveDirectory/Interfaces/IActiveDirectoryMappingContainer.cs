/*
 * Read-only bundle of the mappings configured for one directory connection, identified by
 * AdParameterId. Each property exposes a sequence for one target: departments, user templates,
 * locations, organizations, time zones, home pages, redirect URLs, list formats and user fields.
 * No member allows changes, so consumers can only read the mappings.
 */
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.Models.IdentityManagement;
using System.Collections.Generic;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IActiveDirectoryMappingContainer
    {
        int                                                         AdParameterId { get; }
        IEnumerable<DepartmentActiveDirectoryMapping>               DepartmentActiveDirectoryMappingSet { get; }
        IEnumerable<UserTemplateActiveDirectoryMapping>             UserTemplateActiveDirectoryMappingSet { get; }
        IEnumerable<LocationActiveDirectoryMapping>                 LocationActiveDirectoryMappingSet { get; }
        IEnumerable<OrganizationActiveDirectoryMapping>             OrganizationActiveDirectoryMappingSet { get; }
        IEnumerable<TimeZoneActiveDirectoryMapping>                 TimeZoneActiveDirectoryMappingSet { get; }
        IEnumerable<HomePageActiveDirectoryMapping>                 HomePageActiveDirectoryMappingSet { get; }
        IEnumerable<RedirectToUrlActiveDirectoryMapping>            RedirectToUrlActiveDirectoryMappingSet { get; }
        IEnumerable<ListFormatActiveDirectoryMapping>               ListFormatActiveDirectoryMappingSet { get; }
        IEnumerable<ViewActiveDirectoryUserMapping>                 UserFieldsMappingSet { get; }
    }
}
