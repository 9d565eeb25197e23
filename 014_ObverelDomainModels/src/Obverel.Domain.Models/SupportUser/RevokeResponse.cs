/*
 * Returned from a revoke call, it tells the caller whether to log the user out.
 */
namespace Obverel.Domain.Models.SupportUser;

public class RevokeResponse
{
    public bool ShouldLogUserOut { get; set; }
}
