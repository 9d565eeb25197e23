/*
 * Describes the conditions of an advanced issue search, with one filter object per issue column.
 * Scalar columns use int, boolean, string, date and enum filters. People and linked records use
 * referenced-entity filters keyed either by a string id or by an int id. User-defined fields and
 * assets have their own filter types. No property has an initializer, so each stays null until
 * set. AdvancedIssueRootFilter names this class as its first generic argument.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue
{
    /// <summary>
    /// Passes its own type to the generic base, so anything the base declares in terms of that
    /// argument is typed as an issue filter.
    /// </summary>
    public class AdvancedIssueFilter : AdvancedFilter<AdvancedIssueFilter>
    {
        /// <summary>
        /// Iid and IssueNumber are separate integer filters, so a request can match on either one.
        /// </summary>
        public IntFilter Iid { get; set; }
        public IntFilter IssueNumber { get; set; }
        public BooleanFilter IsOpen { get; set; }
        public StringFilter Subject { get; set; }
        public StringFilter Description { get; set; }
        /// <summary>
        /// Labor hours use an integer filter here, while IssueHubIssueFilter uses a double range
        /// for its LaborHours.
        /// </summary>
        public IntFilter LaborHours { get; set; }
        public StringFilter AutoAssignType { get; set; }
        public BooleanFilter ShouldSuppressEmailNotifications { get; set; }
        public BooleanFilter IsGlobalIssue { get; set; }
        public BooleanFilter IsChildIssue { get; set; }
        public DateFilter SubmittedDate { get; set; }
        public DateFilter EnteredDate { get; set; }
        public DateFilter ClosedDate { get; set; }
        public DateFilter AssignedDate { get; set; }
        public DateFilter ReopenedDate { get; set; }
        public DateFilter TargetDate { get; set; }
        public DateFilter RequiredByDate { get; set; }
        public DateFilter NextActionByDate { get; set; }
        public DateFilter LastActivityDate { get; set; }
        public DateFilter EscalateDate { get; set; }
        /// <summary>
        /// Despite the name, first response time is matched with a date filter, like the other date
        /// columns.
        /// </summary>
        public DateFilter FirstResponseTime { get; set; }
        public BooleanFilter IsFirstCallResolution { get; set; }
        public EnumFilter<SubmissionMethod> SubmissionMethod { get; set; }

        // Agent
        public ReferencedEntityStringIdFilter AssignedToUser { get; set; }
        public ReferencedEntityStringIdFilter EnteredByUser { get; set; }
        public ReferencedEntityStringIdFilter SubmittedByUser { get; set; }
        public ReferencedEntityStringIdFilter NextActionUser { get; set; }
        public ReferencedEntityStringIdFilter ClosedBy { get; set; }
        public ReferencedEntityStringIdFilter ReopenedBy { get; set; }
        public ReferencedEntityStringIdFilter LastActivityBy { get; set; }

        // Our entities from the record

        public ReferencedEntityIntIdFilter Cause { get; set; }
        public ReferencedEntityIntIdFilter Class { get; set; }
        public ReferencedEntityIntIdFilter ConfigItem { get; set; }
        public ReferencedEntityIntIdFilter IssueType { get; set; }
        public ReferencedEntityIntIdFilter IssueForm { get; set; }
        /// <summary>
        /// Location is the only linked record in this group matched by a string id; all the others
        /// use int ids.
        /// </summary>
        public ReferencedEntityStringIdFilter Location { get; set; }
        public ReferencedEntityIntIdFilter Organization { get; set; }
        public ReferencedEntityIntIdFilter Priority { get; set; }
        public ReferencedEntityIntIdFilter Project { get; set; }
        public ReferencedEntityIntIdFilter IssueTemplate { get; set; }
        public ReferencedEntityIntIdFilter ResponsibleDepartment { get; set; }
        public ReferencedEntityIntIdFilter Severity { get; set; }
        public ReferencedEntityIntIdFilter ServiceLevel { get; set; }
        public ReferencedEntityIntIdFilter SubStatus { get; set; }
        public ReferencedEntityIntIdFilter SubType1 { get; set; }
        public ReferencedEntityIntIdFilter SubType2 { get; set; }
        public ReferencedEntityIntIdFilter SubType3 { get; set; }
        public ReferencedEntityIntIdFilter SubType4 { get; set; }
        public ReferencedEntityIntIdFilter ParentIssue { get; set; }
        /// <summary>
        /// User-defined field conditions are grouped in one IssueUdfFilter rather than spread over
        /// separate properties.
        /// </summary>
        public IssueUdfFilter Udfs { get; set; }
        /// <summary>
        /// Assets are matched through a collection filter instead of the single-entity id filters
        /// used above.
        /// </summary>
        public ReferencedAssetCollectionFilter Assets { get; set; }

        /// <summary>
        /// Five numbered custom record fields, each matched as free text.
        /// </summary>
        public StringFilter CustomRecordField1 { get; set; }
        public StringFilter CustomRecordField2 { get; set; }
        public StringFilter CustomRecordField3 { get; set; }
        public StringFilter CustomRecordField4 { get; set; }
        public StringFilter CustomRecordField5 { get; set; }
        public StringFilter Solution { get; set; }
    }
}
