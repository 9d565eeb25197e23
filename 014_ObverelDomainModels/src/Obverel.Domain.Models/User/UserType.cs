/*
 * User kinds; NonAgent is another name for EndUser, both value 2.
 */
namespace Obverel.Domain.Models.User;

public enum UserType
{
	Unknown = 0,
	Agent = 1,
	EndUser = 2,
	NonAgent = EndUser
}
