namespace Obverel.ApiV2.Site.Models.DTO.History.IssueNextActionHistory;

using global::System;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Readonly_Model", Required = new[] { nameof(Iid), nameof(Id), nameof(IssueIid), nameof(AssignedToId), nameof(AssignedDate), nameof(AssignedById) })]
public class IssueNextActionHistoryDTO {
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid => this.Id;

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int Id { get; set; }

    /// <summary>Gets or sets the id of the issue this next action history relates to.</summary>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int IssueIid { get; set; }

    /// <summary>Gets or sets the user the next action was assigned to.</summary>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string AssignedToId { get; set; }

    /// <summary>Gets or sets when the next action was assigned.</summary>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public DateTime AssignedDate { get; set; }

    /// <summary>Gets or sets who assigned the next action.</summary>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string AssignedById { get; set; }
}
