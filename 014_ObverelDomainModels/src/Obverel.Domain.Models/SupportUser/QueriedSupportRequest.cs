/*
 * Holds a support request as read from storage. It records who asked and when in UTC, which
 * PasswordlessLoginAction was requested and for how many minutes.
 */
using Obverel.Domain.Models.Authentication;

namespace Obverel.Domain.Models.SupportUser;

public class QueriedSupportRequest
{
    public int Id { get; set; }
    public string RequestingUserId { get; set; }
    public int RequestingUserIid { get; set; }
    public string RequestingUserName { get; set; }
    public DateTime CreatedDateUtc { get; set; }
    public PasswordlessLoginAction RequestType { get; set; }
    public int DurationInMinutes { get; set; }
}
