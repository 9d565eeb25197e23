/*
 * Holds the project fields sent on create, which UpdateProject and ViewProject inherit. Dates are
 * nullable, while the floats and Iids default to 0 and the flags to false when not sent.
 */
using System;

namespace Obverel.Domain.Models.Projects;

public class CreateProject
{
    public string Code { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Manager is a ReferencedEntityStringId, unlike the int Iids used for the other links.
    /// </summary>
    public ReferencedEntityStringId Manager { get; set; }
    public int OrganizationIid { get; set; }
    public int LocationIid { get; set; }
    public bool IsOpen { get; set; }
    public DateTime? CloseDate { get; set; }
    public DateTime? OpenDate { get; set; }
    public DateTime? TargetDate { get; set; }
    public bool IsExclusiveToProjectMembers { get; set; }
    public int CategoryIid { get; set; }
    public DateTime? RequiredByDate { get; set; }
    public float EstimatedHours { get; set; }
    public float ActualHours { get; set; }
    public float EstimatedBudget { get; set; }
    public float ActualBudget { get; set; }
    public float PercentCompleted { get; set; }
    public int SubstatusIid { get; set; }
}
