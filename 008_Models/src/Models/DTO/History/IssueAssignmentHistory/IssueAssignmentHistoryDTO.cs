namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAssignmentHistory;

using global::System;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Readonly_Model", Required = new[] { nameof(Iid), nameof(Id), nameof(IssueIid), nameof(AssignedToId), nameof(AssignedDate), nameof(AssignedById), nameof(AutoAssignType) })]
public class IssueAssignmentHistoryDTO {
    /// <summary>
    /// Gets the iid.
    /// </summary>
    /// <value>The iid.</value>
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid => this.Id;

    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    /// <value>The id.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the id of the issue this assignment history relates to.
    /// </summary>
    /// <value>The id of the issue this assignment history relates to.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int IssueIid { get; set; }

    /// <summary>
    /// Gets or sets who this assignment history relates to.
    /// </summary>
    /// <value>Who this assignment history relates to.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string AssignedToId { get; set; }

    /// <summary>
    /// Gets or sets when the assignment occurred.
    /// </summary>
    /// <value>When the assignment occurred.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public DateTimeOffset AssignedDate { get; set; }

    /// <summary>
    /// Gets or sets who the assignment was made by.
    /// </summary>
    /// <value>Who this assignment history was made by.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string AssignedById { get; set; }

    /// <summary>
    /// Gets or sets the type of auto assignment (round robin or load balance) <see cref="Obverel.Domain.Common.Constants.ReferentialIntegrity.IssueAudit.AutoAssignTypeRoundRobin"/> and <see cref="Obverel.Domain.Common.Constants.ReferentialIntegrity.IssueAudit.AutoAssignTypeLoadBalance"/>.
    /// </summary>
    /// <value>The type of auto assignment (round robin or load balance) <see cref="Obverel.Domain.Common.Constants.ReferentialIntegrity.IssueAudit.AutoAssignTypeRoundRobin"/> and <see cref="Obverel.Domain.Common.Constants.ReferentialIntegrity.IssueAudit.AutoAssignTypeLoadBalance"/>.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string AutoAssignType { get; set; }
}
