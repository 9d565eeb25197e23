/*
 * Holds one HTTP cookie's settings; Name and Value must be set when it is created, and the
 * nullable fields may be left unset.
 */
namespace Obverel.Domain.Business.Web.Models;

public class Cookie
{
    public required string Name { get; set; }
    public required string Value { get; set; }
    public string? Domain { get; set; }
    public string? Path { get; set; }
    public DateTime? Expiration { get; set; }
    public bool HttpOnly { get; set; }
    public SameSiteMode SameSite { get; set; }
}
