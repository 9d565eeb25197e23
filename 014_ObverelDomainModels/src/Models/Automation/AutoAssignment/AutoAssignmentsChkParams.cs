/*
 * Field values matched against auto-assignment rules: organization, class, department, location,
 * issue type with four subtype levels, priority and project, plus the submitted date and a
 * calendar flag. The location is keyed by Iid, while every other field uses an ID.
 */
using System;

namespace Obverel.Domain.Models.Automation.AutoAssignment;

public class AutoAssignmentsChkParams
{
    public int OrganizationID { get; set; }
    public int ClassID { get; set; }
    public int DepartmentID { get; set; }
    public int LocationIid { get; set; }
    public int IssueTypeID { get; set; }
    public int SubTypeID1 { get; set; }
    public int SubTypeID2 { get; set; }
    public int SubTypeID3 { get; set; }
    public int SubTypeID4 { get; set; }
    public int PriorityID { get; set; }
    public int ProjectID { get; set; }
    public bool UseCalendar { get; set; }
    public DateTime SubmittedDate { get; set; }
}
