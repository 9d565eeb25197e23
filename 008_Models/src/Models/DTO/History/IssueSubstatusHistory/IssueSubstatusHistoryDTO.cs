/*
 * Read-only API shape of one substatus change on an issue: the substatus, whether it pauses, its
 * durations, and who changed it and when.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueSubstatusHistory;

using global::System;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Readonly_Model", Required = new[] { nameof(Iid), nameof(Id), nameof(IssueIid), nameof(SubstatusIid), nameof(ShouldPause), nameof(ModifiedDate) })]
public class IssueSubstatusHistoryDTO {
    // Iid has no setter and simply returns Id, so the two are always equal.
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid => this.Id;

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int Id { get; set; }

    /// <summary>Gets or sets the id of the issue this substatus history relates to.</summary>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int IssueIid { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int SubstatusIid { get; set; }

    [SwaggerSchema(ReadOnly = true)]
    public string SubstatusName { get; set; }

    /// <summary>Gets or sets whether the substatus pauses the service level clock.</summary>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public bool ShouldPause { get; set; }

    // The minutes, hours and days values are independent properties. Nothing here derives one from
    // another, and none of them is in the required list.
    [SwaggerSchema(ReadOnly = true)]
    public int DurationMinutes { get; set; }

    [SwaggerSchema(ReadOnly = true)]
    public double DurationHours { get; set; }

    [SwaggerSchema(ReadOnly = true)]
    public double DurationDays { get; set; }

    [SwaggerSchema(ReadOnly = true)]
    public string ModifiedById { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public DateTime ModifiedDate { get; set; }
}
