/*
 * Query criteria for blocked attachments. It derives directly from FilterBase with its sort
 * options rather than from AdvancedFilter, offers no criterion for OriginatingMailbox, and is
 * excluded from code coverage.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using System.Diagnostics.CodeAnalysis;

namespace Obverel.Domain.Models.Attachments;

[ExcludeFromCodeCoverage]
public class BlockedAttachmentsFilter : FilterBase<BlockedAttachmentSortOptions>
{
    public IntFilter? Id { get; set; }
    public StringFilter? AttachmentName { get; set; }
    public StringFilter? AttachmentHash { get; set; }
    public StringFilter? PhysicalFileName { get; set; }
    public BooleanFilter? IsHashOutdated { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public StringFilter? ModifiedBy { get; set; }
}
