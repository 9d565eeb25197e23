/*
 * Minimal token view holding a user number, a user id and an optional expiration date.
 */
namespace Obverel.Domain.Models.Api;

public class TokenForValidation
{
    public int UserNbr { get; set; }
    public string UserId { get; set; }
    public DateTime? ExpirationDate { get; set; }
}
