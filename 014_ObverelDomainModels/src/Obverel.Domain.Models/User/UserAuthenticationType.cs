/*
 * Ways a user authenticates, numbered from 1, so default 0 matches none.
 */
namespace Obverel.Domain.Models.User;

public enum UserAuthenticationType
{
	Obverel = 1,
	Ad = 2,
	Adfs = 3
}
