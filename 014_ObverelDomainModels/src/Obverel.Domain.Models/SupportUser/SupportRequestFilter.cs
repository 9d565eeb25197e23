/*
 * Defines the query criteria for support requests. AdvancedSupportRequestRootFilter pairs
 * SupportRequestFilter with SupportRequestSortOptions.
 */
using Obverel.Domain.Models.Authentication;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.SupportUser;

public class AdvancedSupportRequestRootFilter : AdvancedRootFilter<SupportRequestFilter, SupportRequestSortOptions> { }

public class SupportRequestFilter : AdvancedFilter<SupportRequestFilter>
{
    public IntFilter? Id { get; set; }
    /// <summary>
    /// Matches the requesting user as a referenced entity with a string id, the same shape that
    /// ViewSupportRequest exposes.
    /// </summary>
    public ReferencedEntityStringIdFilter? RequestingUser { get; set; }
    public DateFilter? CreatedDate { get; set; }
    /// <summary>
    /// Typed over PasswordlessLoginAction, the enum stored in RequestType.
    /// </summary>
    public EnumFilter<PasswordlessLoginAction> RequestType { get; set; }
    public IntFilter? DurationInMinutes { get; set; }
}
