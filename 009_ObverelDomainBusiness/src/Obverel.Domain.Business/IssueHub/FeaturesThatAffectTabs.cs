/*
 * Holds four feature switches, given to the constructor in the order tasks, next action, global
 * issues, calendar; the public setters let them change afterwards.
 */
namespace Obverel.Domain.Business.IssueHub;

internal class FeaturesThatAffectTabs 
{
    public bool AreTasksEnabled { get; set; }
    public bool IsNextActionEnabled { get; set; }
    public bool AreGlobalIssuesEnabled { get; set; }
    public bool IsCalendarEnabled { get; set; }

    public FeaturesThatAffectTabs(bool tasks,bool nextAction, bool global, bool calendar)
    {
        AreTasksEnabled = tasks;
        IsNextActionEnabled = nextAction;
        AreGlobalIssuesEnabled = global;
        IsCalendarEnabled = calendar;
    }
}
