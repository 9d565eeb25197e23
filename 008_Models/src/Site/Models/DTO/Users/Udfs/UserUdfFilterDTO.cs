/*
 * Holds the text, date and list UDF criteria of a user search.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users.Udfs
{
	[SwaggerSchema("__Udf_Search")]
	public class UserUdfFilterDTO
	{
		/// <summary>
		/// Each list starts empty, so a group the request omits yields no criteria instead of null.
		/// </summary>
		public IEnumerable<UdfTextCriteriaDTO> TextFields { get; set; } = new List<UdfTextCriteriaDTO>();

		public IEnumerable<UdfDateCriteriaDTO> DateFields { get; set; } = new List<UdfDateCriteriaDTO>();

		public IEnumerable<UdfListCriteriaDTO> ListFields { get; set; } = new List<UdfListCriteriaDTO>();
	}
}
