/*
 * Sort key for tokens; FieldName is its only member.
 */
namespace Obverel.Domain.Models.Tokens;

public enum TokenSortOptions
{
	FieldName
}
