/*
 * Wraps a collection of items to import in a generic container. Each empty subclass fixes the item
 * type for one entity kind, so every kind of import gets its own named type while sharing the
 * single Items property.
 */
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Group.Import;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Organization.Import;
using Obverel.Domain.Models.Region;
using Obverel.Domain.Models.User.Import;

namespace Obverel.Domain.Business.EntityImports.Models
{
    public class Import<T>
    {
        /// <summary>
        /// Items is nullable and has no default value, so a new instance holds null until a caller
        /// sets it.
        /// </summary>
        public IEnumerable<T>? Items
        {
            get;
            set;
        }
    }
    public class ImportUsers : Import<UserForImport>
    {

    }
    public class ImportGroups : Import<GroupForImport>
    {

    }
    public class ImportLocations : Import<CreateLocation>
    {

    }
    public class ImportDepartments : Import<CreateDepartment>
    {

    }
    public class ImportRegions : Import<CreateRegion>
    {

    }
    public class ImportOrganizations : Import<CreateOrganization>
    {

    }
    public class ImportOrganizationsFromFile: Import<OrganizationForImport>
    {

    }
}
