/*
 * Holds a quick pick record whose properties mirror issue fields, such as description, type and
 * subtypes, priority, status, people, dates, project, organization and custom SpecFunc text, with
 * creation and modification audit data.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.QuickPick;

public class QuickPick
{
    public int QuickPickID { get; set; }

    public string Name { get; set; }

    public string QuickPickName { get; set; }

    public string CreatedBy { get; set; }

    public DateTime? CreatedDate { get; set; }

    public string ModifiedBy { get; set; }

    public DateTime? ModifiedDate { get; set; }

    /// <summary>
    /// Most numeric and date fields are nullable, so a value that was never set stays null rather
    /// than becoming zero.
    /// </summary>
    public int? ClassID { get; set; }

    public string IssueDescription { get; set; }

    public int? IssueTypeID { get; set; }

    public int? IssueSubTypeID { get; set; }

    public int? PriorityID { get; set; }

    public string Status { get; set; }

    public string DatabaseID { get; set; }

    public int? CIID { get; set; }

    public string LocationID { get; set; }

    /// <summary>
    /// These five SpecFunc fields are free-text strings numbered one to five.
    /// </summary>
    public string SpecFunc1 { get; set; }

    public string SpecFunc2 { get; set; }

    public string SpecFunc3 { get; set; }

    public string SpecFunc4 { get; set; }

    public string SpecFunc5 { get; set; }

    public string SubmittedBy { get; set; }

    public string EnteredBy { get; set; }

    public string AssignedTo { get; set; }

    public DateTime? TargetDate { get; set; }

    public DateTime? RequiredByDate { get; set; }

    public int? SubStatusID { get; set; }

    public int? ProjectID { get; set; }

    public string NextActionBy { get; set; }

    public int? OrganizationID { get; set; }

    public string AutoAssignType { get; set; }

    public int? RespDeptID { get; set; }

    public int? IssueSubType2ID { get; set; }

    public int? IssueSubType3ID { get; set; }

    public int? IssueSubType4ID { get; set; }

    /// <summary>
    /// Private is a plain bool that defaults to false. NoEmail is nullable and can stay unset.
    /// </summary>
    public bool Private { get; set; }

    public bool? NoEmail { get; set; }

    public int? SeverityID { get; set; }

    /// <summary>
    /// Nullable double, so an order can fall between whole numbers or be absent.
    /// </summary>
    public double? DisplayOrder { get; set; }
}
