namespace Obverel.Domain.Models.User;

/// <summary>
/// A user account to be created.
/// </summary>
public class CreateUser : BaseUser
{
    public int PrimaryOrganizationId { get; set; }
    public int? LocationIid { get; set; }
    public int AuthenticationType { get; set; }
    public string? AuthenticationSource { get; set; }
    public string? AuthenticationUserId { get; set; }
}
