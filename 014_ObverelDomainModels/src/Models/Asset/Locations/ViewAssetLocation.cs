/*
 * Read model of an asset location that adds separate, independently settable Iid and Id keys and
 * the creator and modifier audit data.
 */
using System;

namespace Obverel.Domain.Models.Asset.Locations;

public class ViewAssetLocation : AssetLocationBase
{
    public int Iid { get; set; }
    public int Id { get; set; }
    public ReferencedEntity<string, int>? ModifiedByUser { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public ReferencedEntity<string, int>? CreatedByUser { get; set; }
    public DateTime? CreatedDate { get; set; }
}
