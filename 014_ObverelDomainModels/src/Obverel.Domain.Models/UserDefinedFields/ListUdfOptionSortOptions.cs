/*
 * Sort keys for list UDF options: Id, Value or DisplayOrder.
 */
namespace Obverel.Domain.Models.UserDefinedFields;

public enum ListUdfOptionSortOptions
{
	Id,
	Value,
	DisplayOrder
}
