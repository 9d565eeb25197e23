/*
 * Filter criteria for attachment queries, with one field filter each for attachment id, entity id,
 * privacy, file hash and hash version; FilterBase supplies sorting by
 * PrivateableAttachmentSortOptions.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.DataAccess.Models.Attachments
{
    public class PrivateableAttachmentFilter : FilterBase<PrivateableAttachmentSortOptions>
    {
        public IntFilter AttachmentId { get; set; }
        public IntFilter EntityId { get; set; }
        public BooleanFilter IsPrivate { get; set; }
        public IntFilter FileHashVersion { get; set; }
        public StringFilter FileHash { get; set; }
    }
}
