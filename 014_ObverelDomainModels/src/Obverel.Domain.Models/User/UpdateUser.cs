namespace Obverel.Domain.Models.User;

/// <summary>
/// The new state of an existing user account.
/// </summary>
public class UpdateUser : BaseUser
{
    public int UserNumber { get; set; }
    public int PrimaryOrganizationId { get; set; }
    public int? LocationIid { get; set; }
}
