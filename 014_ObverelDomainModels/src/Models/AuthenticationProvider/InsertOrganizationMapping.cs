/*
 * Input for inserting an organization mapping. Id is nullable, and there is no ModifiedDate or
 * OrganizationName.
 */
using System;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class InsertOrganizationMapping
{
    public Guid? Id { get; set; }
    public Guid AuthenticationProviderId { get; set; }
    public string Claim { get; set; } = null!;
    public string? PartialValue { get; set; }
    public int OrganizationId { get; set; }
    public int PriorityOrder { get; set; }
    public bool ExactMatch { get; set; }
    public string ModifiedBy { get; set; } = null!;
}
