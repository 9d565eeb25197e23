/*
 * Lists the columns of one issue record as plain properties, with no navigation properties.
 * Related records such as type, priority, cause, class, responsible department and project are
 * held only as nullable integer ids. Loading any of those records therefore needs its own query.
 * ID aliases IssueNbr so that generic code using IEntityCommon can reach the key.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Models.IssueModels
{
    /// <summary>
    /// An issue (table dbo.Issues, mapped by <see cref="IssueConfiguration"/>).
    /// </summary>
    public class Issue : Entity, IEntityCommon
    {
        /// <summary>
        /// Setting ID to 42 sets IssueNbr to 42. NotMapped keeps EF from expecting a separate ID
        /// column.
        /// </summary>
        [NotMapped]
        public int ID { get { return IssueNbr; } set { IssueNbr = value; } }

        public int IssueNbr { get; set; }
        public string IssueDescription { get; set; }
        public string IssueSolution { get; set; }
        /// <summary>
        /// These ids are nullable, so an issue can exist without a type, subtype or priority.
        /// </summary>
        public int? IssueTypeID { get; set; }
        public int? IssueSubTypeID { get; set; }
        public int? PriorityID { get; set; }
        /// <summary>
        /// Status is held as a string, while SubStatusID is a nullable integer id.
        /// </summary>
        public string Status { get; set; }
        public double? Hours { get; set; }
        public string DatabaseID { get; set; }
        public int? CIID { get; set; }
        public int? InvItemID { get; set; }
        public string LocationID { get; set; }
        public string SpecFunc1 { get; set; }
        public string SpecFunc2 { get; set; }
        public string SpecFunc3 { get; set; }
        public string SpecFunc4 { get; set; }
        public string SpecFunc5 { get; set; }
        public string SubmittedBy { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public string EnteredBy { get; set; }
        public DateTime? EnteredDate { get; set; }
        public string AssignedTo { get; set; }
        public DateTime? AssignedDate { get; set; }
        public string ClosedBy { get; set; }
        public DateTime? ClosedDate { get; set; }
        public string ActivityBy { get; set; }
        public DateTime? ActivityDate { get; set; }
        public string ReopenedBy { get; set; }
        public DateTime? ReopenedDate { get; set; }
        public DateTime? EscalateDate { get; set; }
        public DateTime? TargetDate { get; set; }
        public DateTime? RequiredByDate { get; set; }
        public DateTime? NextActionByDate { get; set; }
        public int? SubStatusID { get; set; }
        public int? ProjectID { get; set; }
        public string NextActionBy { get; set; }
        public int? OrganizationID { get; set; }
        public string RespParty { get; set; }
        /// <summary>
        /// RespDeptID has the same type as Department's key, and CauseID and ClassID have the same
        /// types as the keys of Cause and Class. Nothing on this class ties them together, though.
        /// </summary>
        public int? RespDeptID { get; set; }
        public int? CauseID { get; set; }
        public string AutoAssignType { get; set; }
        public int? IssueSubType2ID { get; set; }
        public int? IssueSubType3ID { get; set; }
        public int? IssueSubType4ID { get; set; }
        public bool? NoEmail { get; set; }
        public int? GlobalViewID { get; set; }
        /// <summary>
        /// BypassGlobal, CopyTasks and ExistingAccess are non-nullable, so each is false on a new
        /// Issue. NoEmail can also be null.
        /// </summary>
        public bool BypassGlobal { get; set; }
        public int? IssueMethod { get; set; }
        public bool CopyTasks { get; set; }
        public bool ExistingAccess { get; set; }
        public int? ClassID { get; set; }
    }
}
