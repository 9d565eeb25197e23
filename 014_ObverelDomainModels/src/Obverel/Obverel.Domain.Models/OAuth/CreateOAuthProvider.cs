/*
 * Create input for an OAuth provider; it is identical to BaseOAuthProvider and adds no fields.
 */
namespace Obverel.Domain.Models.OAuth;

public class CreateOAuthProvider : BaseOAuthProvider 
{
}
