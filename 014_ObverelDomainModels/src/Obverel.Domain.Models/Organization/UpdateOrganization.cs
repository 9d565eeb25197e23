/*
 * An update request that adds the organization Id and three optional contact user numbers to the
 * shared fields.
 */
namespace Obverel.Domain.Models.Organization;

public class UpdateOrganization : BaseOrganization
{
    public int Id { get; set; }
    public int? ContactUserNumber { get; set; }
    public int? SecondaryContactUserNumber { get; set; }
    public int? TertiaryContactUserNumber { get; set; }
}
