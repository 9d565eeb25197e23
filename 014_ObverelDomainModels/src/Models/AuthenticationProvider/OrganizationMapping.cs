/*
 * Maps an authentication provider claim to an organization. Each mapping holds the claim, a
 * partial value, an exact-match flag, a priority order and audit fields. Unlike the other mapping
 * types, ModifiedBy is nullable here; OrganizationName is a display field that neither constructor
 * sets.
 */
using System;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class OrganizationMapping
{
    /// <summary>
    /// Leaves Claim null and both Guid ids empty until they are assigned.
    /// </summary>
    public OrganizationMapping() { }

    /// <summary>
    /// Sets every property except OrganizationName, which stays null.
    /// </summary>
    public OrganizationMapping(
        Guid id
        , Guid authenticationProviderId
        , string claim
        , string partialValue
        , int organizationId
        , int priorityOrder
        , bool exactMatch
        , string modifiedBy
        , DateTime? modifiedDate)
    {
        Id = id;
        AuthenticationProviderId = authenticationProviderId;
        Claim = claim;
        PartialValue = partialValue;
        PriorityOrder = priorityOrder;
        ModifiedBy = modifiedBy;
        ModifiedDate = modifiedDate;
        OrganizationId = organizationId;
        ExactMatch = exactMatch;
    }

    public Guid Id { get; set; }
    public Guid AuthenticationProviderId { get; set; }
    public string Claim { get; set; } = null!;
    public string? PartialValue { get; set; }
    public int OrganizationId { get; set; }
    public string? OrganizationName { get; set; }
    public int PriorityOrder { get; set; }
    public bool ExactMatch { get; set; }
    public string? ModifiedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
