/*
 * Records one response to a survey. The respondent is given by email address key, anonymous key or
 * user name, and the record also holds the start and end times, IP address, completion marker and
 * issue number.
 */
namespace Obverel.Domain.Models.Surveys;

public class SurveyResponse
{
    public int ResponseId { get; set; }
    public int SurveyId { get; set; }

    public int EmailAddressId { get; set; }

    public int AnonymousUserId { get; set; }

    public string? UserName { get; set; }
    public DateTime? ResponseStartDate { get; set; }
    public DateTime? ResponseEndDate { get; set; }
    public string? IpAddress { get; set; }

    /// <summary>
    /// Completion is held as a single character rather than a bool.
    /// </summary>
    public char CompletedYesNo { get; set; }

    public int IssueNumber { get; set; }
}
