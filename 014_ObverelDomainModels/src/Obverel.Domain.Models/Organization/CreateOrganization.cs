/*
 * Adds no members, so a create request carries only the shared BaseOrganization fields.
 */
namespace Obverel.Domain.Models.Organization;

public class CreateOrganization : BaseOrganization
{
}
