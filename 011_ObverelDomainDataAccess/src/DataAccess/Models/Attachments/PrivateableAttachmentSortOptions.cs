namespace Obverel.Domain.DataAccess.Models.Attachments
{
    /// <summary>
    /// The sorting order options for searching against attachments that
    /// can be private or not private.
    /// </summary>
    public enum PrivateableAttachmentSortOptions
    {
        /// <summary>
        /// Values are implicit, so inserting a member renumbers every member after it.
        /// </summary>
        AttachmentId,
        EntityId,
        IsPrivate
    }
}
