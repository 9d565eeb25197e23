/*
 * Extends the shared token fields with a Guid id and the token as raw bytes.
 */
namespace Obverel.Domain.Models.Api;

public class CreatedApiToken : ApiTokenBase
{
    public Guid Id { get; set; }
    public byte[] TokenData { get; set; }
}
