/*
 * List issue field definition that adds the selectable options to its base.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
	[SwaggerSchema(Required =
	[
		nameof(Iid),
		nameof(Name),
		nameof(IsPrivate),
		nameof(Options)
	])]
	public class IssueListUdfDefinitionDTO : IssueUdfDefinitionDTO
	{
		/// <summary>
		/// Starts empty, so a definition with no options serializes an empty list, not null.
		/// </summary>
		[SwaggerSchema(Nullable = false)]
		public List<IssueUdfListOptionDTO> Options { get; set; } = new List<IssueUdfListOptionDTO>();
	}
}
