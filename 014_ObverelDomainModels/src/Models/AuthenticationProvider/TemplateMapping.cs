/*
 * Maps an authentication provider claim to a user template. Each mapping holds the claim, a
 * partial value, an exact-match flag, a priority order and audit fields. UserTemplateId is a
 * string, and UserTemplateName is a display field that neither constructor sets.
 */
using System;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class TemplateMapping
{
    /// <summary>
    /// Leaves Claim, UserTemplateId and ModifiedBy null and both Guid ids empty until they are
    /// assigned.
    /// </summary>
    public TemplateMapping() { }

    /// <summary>
    /// Sets every property except UserTemplateName, which stays null.
    /// </summary>
    public TemplateMapping(
        Guid id
        , Guid authenticationProviderId
        , string claim
        , string partialValue
        , string userTemplateId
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
        UserTemplateId = userTemplateId;
        ExactMatch = exactMatch;
    }

    public Guid Id { get; set; }
    public Guid AuthenticationProviderId { get; set; }
    public string Claim { get; set; } = null!;
    public string? PartialValue { get; set; }
    public string UserTemplateId { get; set; } = null!;
    public string? UserTemplateName { get; set; }
    public int PriorityOrder { get; set; }
    public bool ExactMatch { get; set; }
    public string ModifiedBy { get; set; } = null!;
    public DateTime? ModifiedDate { get; set; }
}
