/*
 * Extends the base OAuth provider fields with the Id of the provider.
 */
using Obverel.Domain.Models.Metadata;

namespace Obverel.Domain.Models.OAuth;

public class UpdateOAuthProvider : BaseOAuthProvider
{
    public Guid Id { get; set; }
}
