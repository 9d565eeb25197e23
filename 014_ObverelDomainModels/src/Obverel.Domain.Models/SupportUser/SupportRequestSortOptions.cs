/*
 * Sort keys for support requests; Id is the zero default.
 */
namespace Obverel.Domain.Models.SupportUser;

public enum SupportRequestSortOptions
{
	Id,
	RequestingUserId,
	RequestingUserIid,
	RequestingUserName,
	CreatedDateUtc,
	RequestType,
	DurationInMinutes
}
