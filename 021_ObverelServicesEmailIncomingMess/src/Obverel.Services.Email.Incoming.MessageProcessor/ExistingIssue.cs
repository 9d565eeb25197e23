/*
 * Holds a snapshot of an existing issue's fields for email processing and builds modified copies
 * of it. CloneWith creates a new instance and fills each property from its Optional argument,
 * passing the current value to Or, so the original object's properties are not reassigned.
 */
using Obverel.Domain.Common.Infrastructure;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class ExistingIssue
    {
        /// <summary>
        /// Used as the issue key in repository calls such as IsGlobalIssue and
        /// DoesUserHaveAccessToIssue, and in error messages.
        /// </summary>
        public int IssueNbr { get; set; }
        public string CreatedBy { get; set; }
        public IssueStatus Status { get; set; }
        public int? SubStatusId { get; set; }
        public string Subject { get; set; }
        public int IssueTypeId { get; set; }
        public int? SubType1Id { get; set; }
        public int? SubType2Id { get; set; }
        public int? SubType3Id { get; set; }
        public int? SubType4Id { get; set; }
        /// <summary>
        /// Compared with FieldsToUpdate.AssignedTo when substatus rules are chosen in
        /// ExistingIssueProcess. NextActionedToIid is compared in the same way.
        /// </summary>
        public int? AssignedToIid { get; set; }
        public int? PriorityId { get; set; }
        public int? CauseId { get; set; }
        public int? ClassId { get; set; }
        public int? NextActionedToIid { get; set; }
        /// <summary>
        /// When true, email updates to this issue are not cascaded as a global issue, whatever the
        /// global-issues parameter says.
        /// </summary>
        public bool BypassGlobal { get; set; }
        public bool ShouldClose { get; set; }

        /// <summary>
        /// Callers pass named arguments only for the properties they want to change. Each property
        /// becomes that argument's Or applied to the current value.
        /// </summary>
        public ExistingIssue CloneWith(
            Optional<int> newIssueNbr = default,
            Optional<string> newCreatedBy = default,
            Optional<IssueStatus> newStatus = default,
            Optional<int?> newSubStatusId = default,
            Optional<string> newSubject = default,
            Optional<int> newIssueTypeId = default,
            Optional<int?> newSubType1Id = default,
            Optional<int?> newSubType2Id = default,
            Optional<int?> newSubType3Id = default,
            Optional<int?> newSubType4Id = default,
            Optional<int?> newAssignedToIid = default,
            Optional<int?> newPriorityId = default,
            Optional<int?> newCauseId = default,
            Optional<int?> newClassId = default,
            Optional<int?> newNextActionedToIid = default,
            Optional<bool> newBypassGlobal = default,
            Optional<bool> newShouldClose = default
            )
        {
            // All seventeen properties are assigned here. A property added to the class must also
            // be added to the parameter list and to this initializer, or clones will carry its
            // default value.
            return new ExistingIssue
            {
                IssueNbr = newIssueNbr.Or(IssueNbr),
                CreatedBy = newCreatedBy.Or(CreatedBy),
                Status = newStatus.Or(Status),
                SubStatusId = newSubStatusId.Or(SubStatusId),
                Subject = newSubject.Or(Subject),
                IssueTypeId = newIssueTypeId.Or(IssueTypeId),
                SubType1Id = newSubType1Id.Or(SubType1Id),
                SubType2Id = newSubType2Id.Or(SubType2Id),
                SubType3Id = newSubType3Id.Or(SubType3Id),
                SubType4Id = newSubType4Id.Or(SubType4Id),
                AssignedToIid = newAssignedToIid.Or(AssignedToIid),
                PriorityId = newPriorityId.Or(PriorityId),
                CauseId = newCauseId.Or(CauseId),
                ClassId = newClassId.Or(ClassId),
                NextActionedToIid = newNextActionedToIid.Or(NextActionedToIid),
                BypassGlobal = newBypassGlobal.Or(BypassGlobal),
                ShouldClose = newShouldClose.Or(ShouldClose),
            };
        }
    }
}
