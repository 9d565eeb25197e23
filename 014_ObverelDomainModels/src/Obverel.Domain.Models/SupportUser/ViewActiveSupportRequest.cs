/*
 * Presents an active support request with the requesting user as a referenced entity and its
 * expiration date.
 */
namespace Obverel.Domain.Models.SupportUser;

public class ViewActiveSupportRequest
{
    public int Id { get; set; }
    public ReferencedEntityStringId RequestingUser { get; set; }
    public DateTime ExpirationDate { get; set; }
}
