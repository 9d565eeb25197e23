/*
 * Maps an authentication provider claim to a location. Each mapping holds the claim, a partial
 * value, an exact-match flag, a priority order and audit fields. LocationId is a string, and
 * LocationName is a display field that neither constructor sets.
 */
using System;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class LocationMapping
{
    /// <summary>
    /// Leaves Claim, LocationId and ModifiedBy null and both Guid ids empty until they are
    /// assigned.
    /// </summary>
    public LocationMapping() { }

    /// <summary>
    /// Sets every property except LocationName, which stays null.
    /// </summary>
    public LocationMapping(
        Guid id
        , Guid authenticationProviderId
        , string claim
        , string partialValue
        , string locationId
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
        ExactMatch = exactMatch;
        ModifiedBy = modifiedBy;
        ModifiedDate = modifiedDate;
        LocationId = locationId;
    }

    public Guid Id { get; set; }
    public Guid AuthenticationProviderId { get; set; }
    public string Claim { get; set; } = null!;
    public string? PartialValue { get; set; }
    public string LocationId { get; set; } = null!;
    public string? LocationName { get; set; }
    public int PriorityOrder { get; set; }
    public bool ExactMatch { get; set; }
    public string ModifiedBy { get; set; } = null!;
    public DateTime? ModifiedDate { get; set; }
}
