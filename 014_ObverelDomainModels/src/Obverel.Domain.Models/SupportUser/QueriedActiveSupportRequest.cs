/*
 * Holds an active support request as read from storage, with the requesting user's string id, name
 * and numeric key and the UTC expiration time.
 */
namespace Obverel.Domain.Models.SupportUser;

public class QueriedActiveSupportRequest
{
    public int Id { get; set; }
    public string RequestingUserId { get; set; }
    public string RequestingUserName { get; set; }
    public int RequestingUserIid { get; set; }
    public DateTime ExpirationDateUtc { get; set; }
}
