/*
 * Maps an authentication provider claim to a department. Each mapping holds the claim, a partial
 * value, an exact-match flag, a priority order and audit fields. DepartmentName is a display field
 * that neither constructor sets.
 */
using System;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class DepartmentMapping
{
    /// <summary>
    /// Leaves Claim and ModifiedBy null and both Guid ids empty until they are assigned.
    /// </summary>
    public DepartmentMapping() { }

    /// <summary>
    /// Sets every property except DepartmentName, which stays null.
    /// </summary>
    public DepartmentMapping(
        Guid id
        , Guid authenticationProviderId
        , string claim
        , string partialValue
        , int departmentId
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
        DepartmentId = departmentId;
        ExactMatch = exactMatch;
    }

    public Guid Id { get; set; }
    public Guid AuthenticationProviderId { get; set; }
    public string Claim { get; set; } = null!;
    public string? PartialValue { get; set; }
    public int DepartmentId { get; set; }
    public string? DepartmentName { get; set; }
    public int PriorityOrder { get; set; }
    public bool ExactMatch { get; set; }
    public string ModifiedBy { get; set; } = null!;
    public DateTime? ModifiedDate { get; set; }
}
