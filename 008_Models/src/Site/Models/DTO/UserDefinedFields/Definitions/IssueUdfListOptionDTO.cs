/*
 * One selectable option of an issue list field, with its ID, sort position, label and active flag.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
	[SwaggerSchema(Required =
	[
		nameof(Iid),
		nameof(DisplayOrder),
		nameof(DisplayText),
		nameof(IsActive)
	])]
	public class IssueUdfListOptionDTO
	{
		/// <summary>
		/// Gets the unique identifier associated with the current data object.
		/// </summary>
		[SwaggerSchema("__IID", Nullable = false)]
		public int Iid { get; set; }

		/// <summary>
		/// A double, so fractional positions such as 1.5 are allowed.
		/// </summary>
		[SwaggerSchema(Nullable = false)]
		public double DisplayOrder { get; set; }

		/// <summary>
		/// Has no initializer, so it is null until it is assigned.
		/// </summary>
		[SwaggerSchema(Nullable = false)]
		public string DisplayText { get; set; }

		[SwaggerSchema(Nullable = false)]
		public bool IsActive { get; set; }
	}
}
