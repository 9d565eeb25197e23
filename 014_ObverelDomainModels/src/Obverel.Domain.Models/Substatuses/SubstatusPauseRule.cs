/*
 * Pairs an issue number with a start date, an end date and a ShouldPause flag for that span.
 */
namespace Obverel.Domain.Models.Substatuses;

public class SubstatusPauseRule
{
    public int IssueNbr { get; set; }
    
    public DateTime StartDate { get; set; }
    
    public DateTime EndDate { get; set; }
    
    public bool ShouldPause { get; set; }
}
