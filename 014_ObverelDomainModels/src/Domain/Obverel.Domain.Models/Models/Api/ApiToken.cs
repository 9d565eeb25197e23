/*
 * ApiTokenBase holds the fields shared by token models: user number, name, optional expiration,
 * and the modified date and modifier. ApiToken adds a Guid id, the user's id and name, and the
 * modifier's number.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Api;

public class ApiToken : ApiTokenBase
{
    public Guid Id { get; set; }
    public string UserId { get; set; } = null!;
    public string UserName { get; set; } = null!;
    public int ModifiedByUserNumber { get; set; }
}

public class ApiTokenBase
{
    public int UserNumber { get; set; }
    public string Name { get; set; } = null!;
    public DateTime? ExpirationDate { get; set; }
    public DateTime ModifiedDate { get; set; }
    public string ModifiedBy { get; set; } = null!;
}
