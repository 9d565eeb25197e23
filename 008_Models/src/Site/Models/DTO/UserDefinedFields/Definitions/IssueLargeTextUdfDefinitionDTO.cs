/*
 * Large-text issue field definition that adds no members; its schema requires Iid, Name and
 * IsPrivate.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
	[SwaggerSchema(Required =
	[
		nameof(Iid),
		nameof(Name),
		nameof(IsPrivate)
	])]
	public class IssueLargeTextUdfDefinitionDTO : IssueUdfDefinitionDTO
	{
	}
}
