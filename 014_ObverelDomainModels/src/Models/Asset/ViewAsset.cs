/*
 * Read model of an asset: the base fields plus its key, references to the related type, location,
 * assigned user, organization and department, and audit data.
 */
using System;

namespace Obverel.Domain.Models.Asset;

public class ViewAsset : AssetBase
{
    /// <summary>
    /// Iid has no storage of its own and always returns Id, so setting Id to 42 makes Iid read 42.
    /// </summary>
    public int Iid => Id;
    public int Id { get; set; }
    public ReferencedEntity<int, int>? AssetType { get; set; }
    public ReferencedEntity<int, int>? AssetLocation { get; set; }
    public ReferencedEntity<string, int>? AssignedUser { get; set; }
    public bool IsDefault { get; set; }
    public ReferencedEntity<int, int>? Organization { get; set; }
    public ReferencedEntity<int, int>? Department { get; set; }
    public ReferencedEntity<string, int>? CreatedByUser { get; set; }
    public ReferencedEntity<string, int>? ModifiedByUser { get; set; }
    public DateTime? CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
