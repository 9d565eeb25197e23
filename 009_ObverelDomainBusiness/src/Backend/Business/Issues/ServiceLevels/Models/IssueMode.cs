namespace Obverel.Domain.Business.Issues.ServiceLevels.Models
{
    /// <summary>
    /// Represents the various modes in which an issue SLA process can be processed
    /// </summary>
    public enum IssueMode
    {
        Submitting,
        Editing,
        Closing,

        // Read by IssueSlaInteractor.ProcessIssueSla to remove the SLA of an issue.
        Remove,
    }
}
