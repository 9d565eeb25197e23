/*
 * Extends the update shape with a refresh token id and the modification audit fields.
 */
namespace Obverel.Domain.Models.OAuth
{
    public class ExistingOAuthProvider : UpdateOAuthProvider
    {
        public Guid? RefreshTokenId { get; set; }
        public string ModifiedBy { get; set; } = null!;
        public DateTime ModifiedDate { get; set; }
    }
}
