/*
 * Holds the fields for an issue to be created from an incoming email. Every property is get-only
 * and set once by the constructor, so the only way to change a value is CloneWith, which builds a
 * new instance. CloneWith resolves each of its Optional arguments against the current property
 * through Or. User-defined fields are the exception: they go through ConcatOr instead.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Infrastructure;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class NewIssue
    {
        /// <summary>
        /// Null when the caller supplies no number; CloneWith can fill it in later through
        /// newIssueNbr.
        /// </summary>
        public int? IssueNbr { get; }
        public IUserIds SubmittedBy { get; }
        public IssueStatus Status { get; }
        public int? SubStatusId { get; }
        public int? ClassId { get; }
        public string Subject { get; }
        public string Description { get; }
        public int? QuickPickId { get; }

        public int? SeverityId { get; }

        /// <summary>
        /// Unlike the sub-type ids, this is a plain int, so it always holds a value (0 if the
        /// caller passes default); OrganizationId behaves the same way.
        /// </summary>
        public int IssueTypeId { get; }
        public int? SubType1Id { get; }
        public int? SubType2Id { get; }
        public int? SubType3Id { get; }
        public int? SubType4Id { get; }
        public IUserIds AssignedTo { get; }
        public string DefaultAssignedTo { get; }
        public int? PriorityId { get; }
        public IUserIds NextActionedTo { get; }
        /// <summary>
        /// Backed by a private list built in the constructor, so it is never null after
        /// construction.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> UserDefinedFields { get; }
        public bool ShouldClose { get; }
        public int OrganizationId { get; }
        public int? LocationIid { get; }

        /// <summary>
        /// The parameter order differs from the property order: submittedBy follows nextActionedTo,
        /// and defaultAssignedTo follows submittedBy. Positional callers such as CloneWith must
        /// keep to this signature.
        /// </summary>
        public NewIssue(int? issueNbr, IssueStatus status, int? subStatusId, int? classId, string subject, string description, int? quickPickId, int? severityId, int issueTypeId, int? subType1Id, int? subType2Id, int? subType3Id, int? subType4Id, IUserIds assignedTo, int? priorityId, IUserIds nextActionedTo, IUserIds submittedBy, string defaultAssignedTo, IEnumerable<KeyValuePair<int, string>> userDefinedFields, bool shouldClose, int organizationId, int? locationIid)
        {
            IssueNbr = issueNbr;
            PriorityId = priorityId;
            SubStatusId = subStatusId;
            ClassId = classId;
            Status = status;
            NextActionedTo = nextActionedTo;
            SubmittedBy = submittedBy;
            // A null argument becomes an empty list. The List constructor enumerates the source
            // once, so later changes to the caller's sequence do not reach this instance.
            UserDefinedFields = new List<KeyValuePair<int, string>>(userDefinedFields ?? new List<KeyValuePair<int, string>>());
            Subject = subject;
            Description = description;
            QuickPickId = quickPickId;
            SeverityId = severityId;
            IssueTypeId = issueTypeId;
            SubType1Id = subType1Id;
            SubType2Id = subType2Id;
            SubType3Id = subType3Id;
            SubType4Id = subType4Id;
            AssignedTo = assignedTo;
            DefaultAssignedTo = defaultAssignedTo;
            ShouldClose = shouldClose;
            OrganizationId = organizationId;
            LocationIid = locationIid;
        }

        /// <summary>
        /// Each parameter defaults to default(Optional&lt;T&gt;), so callers name only the values
        /// they want to change. Calling CloneWith() with no arguments passes every current property
        /// through Or unchanged.
        /// </summary>
        public NewIssue CloneWith(
            Optional<int?> newIssueNbr = default,
            Optional<IssueStatus> newIssueStatus = default,
            Optional<int?> newSubStatusId = default,
            Optional<int?> newClassId = default,
            Optional<string> newSubject = default,
            Optional<string> newDescription = default,
            Optional<int?> newQuickPickId = default,
            Optional<int?> newSeverityId = default,
            Optional<int> newIssueTypeId = default,
            Optional<int?> newSubType1Id = default,
            Optional<int?> newSubType2Id = default,
            Optional<int?> newSubType3Id = default,
            Optional<int?> newSubType4Id = default,
            Optional<IUserIds> newAssignedTo = default,
            Optional<int?> newPriorityId = default,
            Optional<IUserIds> newNextActionedTo = default,
            Optional<IUserIds> newSubmittedBy = default,
            Optional<string> newDefaultAssignTo = default,
            Optional<IEnumerable<KeyValuePair<int, string>>> newAdditionalUserDefinedFields = default,
            Optional<bool> newShouldClose = default,
            Optional<int> newOrganizationId = default,
            Optional<int?> newLocationIid = default
        )
        {
            // Arguments are positional and follow the constructor's order exactly. Swapping two
            // entries of the same type, such as the IUserIds or int? values, would still compile
            // but would store values in the wrong properties.
            return new NewIssue(
                newIssueNbr.Or(IssueNbr),
                newIssueStatus.Or(Status),
                newSubStatusId.Or(SubStatusId),
                newClassId.Or(ClassId),
                newSubject.Or(Subject),
                newDescription.Or(Description),
                newQuickPickId.Or(QuickPickId),
                newSeverityId.Or(SeverityId),
                newIssueTypeId.Or(IssueTypeId),
                newSubType1Id.Or(SubType1Id),
                newSubType2Id.Or(SubType2Id),
                newSubType3Id.Or(SubType3Id),
                newSubType4Id.Or(SubType4Id),
                newAssignedTo.Or(AssignedTo),
                newPriorityId.Or(PriorityId),
                newNextActionedTo.Or(NextActionedTo),
                newSubmittedBy.Or(SubmittedBy),
                newDefaultAssignTo.Or(DefaultAssignedTo),
                newAdditionalUserDefinedFields.ConcatOr(UserDefinedFields),
                newShouldClose.Or(ShouldClose),
                newOrganizationId.Or(OrganizationId),
                newLocationIid.Or(LocationIid)
            );
        }
    }
}
