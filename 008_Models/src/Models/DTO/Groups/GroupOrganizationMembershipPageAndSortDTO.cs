/*
 * Empty subclass that fixes PagedFilterBaseDTO's sort type to
 * GroupOrganizationMembershipSortOptions, giving the schema attribute a concrete type.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Groups;

[SwaggerSchema("__PageAndSort")]
public class GroupOrganizationMembershipPageAndSortDTO : PagedFilterBaseDTO<GroupOrganizationMembershipSortOptions> { }
