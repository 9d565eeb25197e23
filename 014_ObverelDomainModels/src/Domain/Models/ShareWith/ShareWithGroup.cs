/*
 * One group's sharing state for an item, with its text and numeric ids, display name and share
 * entry.
 */
using System;

namespace Obverel.Domain.Models.ShareWith;

public class ShareWithGroup
{
    public string GroupId { get; set; }
    public int GroupIid { get; set; }
    public string GroupDisplayName { get; set; }
    /// <summary>
    /// ShareId is null while IsShared is false and no share entry exists.
    /// </summary>
    public Nullable<int> ShareId { get; set; }
    public bool IsShared { get; set; }
}
