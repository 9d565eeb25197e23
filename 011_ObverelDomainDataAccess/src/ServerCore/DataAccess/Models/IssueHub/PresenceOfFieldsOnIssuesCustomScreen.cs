/*
 * Records, for one issue type, which optional fields appear on its custom screen: asset, class,
 * next action, target date, required-by date and substatus.
 */
namespace Obverel.Domain.DataAccess.Models.IssueHub
{
    public class PresenceOfFieldsOnIssuesCustomScreen
    {
        public int IssueType { get; set; }
        public bool IsClassPresent { get; set; }
        public bool IsNextActionPresent { get; set; }
        public bool IsTargetDatePresent { get; set; }
        public bool IsRequiredByDatePresent { get; set; }
        public bool IsSubstatusPresent { get; set; }
        public bool IsAssetPresent { get; set; }

        /// <summary>
        /// Takes the presence flags as integers and treats any value above zero as present, so 0 or
        /// a negative gives false, while 1 or a count such as 3 gives true. The asset flag is the
        /// second parameter, ahead of class, which differs from the property order.
        /// </summary>
        public PresenceOfFieldsOnIssuesCustomScreen(int issueType, int assetIsPresent, int classIsPresent, int nextActionIsPresent, int targetDateIsPresent, int requiredByDateIsPresent, int substatusIsPresent)
        {
            IssueType = issueType;
            IsClassPresent = classIsPresent > 0;
            IsNextActionPresent = nextActionIsPresent > 0;
            IsTargetDatePresent = targetDateIsPresent > 0;
            IsRequiredByDatePresent = requiredByDateIsPresent > 0;
            IsSubstatusPresent = substatusIsPresent > 0;
            IsAssetPresent = assetIsPresent > 0;
        }
    }
}
