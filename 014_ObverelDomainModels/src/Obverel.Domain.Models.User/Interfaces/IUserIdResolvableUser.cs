/*
 * Exposes two string ids for a user: ResolvableUserId and UserId.
 */
namespace Obverel.Domain.Models.User.Interfaces;

public interface IUserIdResolvableUser
{
	string ResolvableUserId { get; }
	string UserId { get; }
}
