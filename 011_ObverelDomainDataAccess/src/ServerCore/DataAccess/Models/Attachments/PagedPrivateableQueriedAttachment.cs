/*
 * Attachment row plus the TotalItems count that IPagedSql asks of paged query results.
 */
using Obverel.Domain.DataAccess.Repository;

namespace Obverel.Domain.DataAccess.Models.Attachments
{
    public class PagedPrivateableQueriedAttachments : PrivateableQueriedAttachment, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
