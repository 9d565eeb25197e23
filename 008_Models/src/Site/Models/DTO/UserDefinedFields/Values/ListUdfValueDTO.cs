/*
 * A UDF value whose Value is an int.
 */
namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values
{
	public class ListUdfValueDTO : UdfValueDTO<int>
	{
	}
}
