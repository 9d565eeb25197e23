/*
 * Restriction that names a single organization by id.
 */
namespace Obverel.Domain.Models.IssueHub;

public class OrganizationRestriction
{
    public int OrganizationId { get; set; }
}
