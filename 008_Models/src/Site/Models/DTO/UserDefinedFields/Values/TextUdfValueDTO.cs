/*
 * A UDF value whose Value is a string.
 */
namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values
{
	public class TextUdfValueDTO : UdfValueDTO<string>
	{
	}
}
