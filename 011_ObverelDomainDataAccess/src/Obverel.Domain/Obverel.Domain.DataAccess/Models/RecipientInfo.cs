/*
 * Immutable pairing of a user id with an email address, set once at construction.
 */
namespace Obverel.Domain.DataAccess.Models;

public class RecipientInfo
{
    public string UserId { get; }

    public string Email { get; }

    public RecipientInfo(string userId, string email) {
        UserId = userId;
        Email = email;
    }
}
