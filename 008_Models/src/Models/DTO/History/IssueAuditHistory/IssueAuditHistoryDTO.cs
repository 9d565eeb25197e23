namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAuditHistory;

using global::System;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Readonly_Model", Required = new[] { nameof(Iid), nameof(Id), nameof(IssueIid), nameof(Type), nameof(OldValue), nameof(NewValue), nameof(ModifiedByUser), nameof(ModifiedDate) })]
public class IssueAuditHistoryDTO {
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
    /// Gets or sets the id of the issue that this audit applies to.
    /// </summary>
    /// <value>The id of the issue that this audit applies to.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int IssueIid { get; set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>The type.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets the old value.
    /// </summary>
    /// <value>The old value.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string OldValue { get; set; }

    /// <summary>
    /// Gets or sets the new value.
    /// </summary>
    /// <value>The new value.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string NewValue { get; set; }

    /// <summary>
    /// Gets or sets the user that modified the issue.
    /// </summary>
    /// <value>The modified by user.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public ReferencedEntityStringIdDTO ModifiedByUser { get; set; }

    /// <summary>
    /// Gets or sets the modified date.
    /// </summary>
    /// <value>The modified date.</value>
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public DateTimeOffset ModifiedDate { get; set; }
}
