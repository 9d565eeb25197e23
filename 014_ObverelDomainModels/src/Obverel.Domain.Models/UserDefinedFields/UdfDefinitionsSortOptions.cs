/*
 * Sort keys for UDF definitions; Iid is the zero default.
 */
namespace Obverel.Domain.Models.UserDefinedFields;

public enum UdfDefinitionsSortOptions
{
	Iid,
	Name,
	IsPrivate
}
