/*
 * The update body reuses every BaseGroupDTO field, but unlike CreateGroupDTO it carries no Id.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Groups;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__Update_Model", Required = [nameof(Name), nameof(PrimaryOrganizationIid)])]
public class UpdateGroupDTO : BaseGroupDTO { }
