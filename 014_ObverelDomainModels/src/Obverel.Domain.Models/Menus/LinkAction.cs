/*
 * Link actions with explicit contiguous numbers 1 to 15; the default value 0 names no action, so
 * an unset action matches no member.
 */
namespace Obverel.Domain.Models.Menus
{
    public enum LinkAction
    {
        NewTab = 1,
        SmallPopup = 2,
        Delete = 3,
        /// <summary>
        /// The delete variants are separate numbers, 3 to 6 and 10.
        /// </summary>
        DeleteIssueType = 4,
        DeleteIssue = 5,
        DeleteOrganization = 6,
        DeletePost = 7,
        ScanGotoAsset = 8,
        OpenAttachmentsLightbox = 9,
        DeleteWithDependencies = 10,
        CloseAsDuplicateLightbox = 11,
        BillingLineItemsWithIndicator = 12,
        IssueAttachmentsWithIndicator = 13,
        Indicator = 14,
        OpenImportLightbox = 15
    }
}
