/*
 * Lists the four kinds of owner a style can belong to.
 */
namespace Obverel.Domain.Models;

public enum StyleOwnerType
{
	Theme,
	Site,
	Organization,
	User
}
