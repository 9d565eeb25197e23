/*
 * One user's sharing state for an item, with its text and numeric ids, display name and share
 * entry.
 */
using System;

namespace Obverel.Domain.Models.ShareWith;

public class ShareWithUser
{
    public string UserId { get; set; }
    public int UserIid { get; set; }
    public string UserDisplayName { get; set; }
    /// <summary>
    /// ShareId is nullable, so a user with no share entry carries no id.
    /// </summary>
    public Nullable<int> ShareId { get; set; }
    public bool IsShared { get; set; }
}
