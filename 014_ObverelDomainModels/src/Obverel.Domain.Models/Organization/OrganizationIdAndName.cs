/*
 * A minimal organization reference that holds only its numeric Id and Name.
 */
namespace Obverel.Domain.Models.Organization;

public class OrganizationIdAndName
{
    public int Id { get; set; }
    public string Name { get; set; }
}
