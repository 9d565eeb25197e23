/*
 * Holds one site's tallies of outgoing email processing results: a total plus counts for
 * successful, failed and not-processed result codes. All values are fixed at construction and
 * exposed only through read-only properties, so changing any count means building a new instance.
 */
namespace Obverel.Services.Email.Outgoing.Business.Containers;

public class OutgoingEmailProcessingResultCodeStatisticsContainer
{
    private readonly string _siteName;
    private readonly int _countOfTotalOutgoingEmailMessagesProcessedForSite;
    private readonly int _countOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode;
    private readonly int _countOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode;
    private readonly int _countOfOutgoingEmailMessagesForSiteWithNotProcessedResultCode;

    /// <summary>
    /// Starts every count at zero, as for a site with no messages handled in an iteration.
    /// </summary>
    public OutgoingEmailProcessingResultCodeStatisticsContainer(string siteName) : this(siteName, 0, 0, 0, 0)
    {
    }

    /// <summary>
    /// Stores the counts exactly as given: nothing checks that they are non-negative or that the
    /// three outcome counts add up to the total, so with a total of 5 the caller must itself pass
    /// consistent parts such as 3, 1 and 1.
    /// </summary>
    public OutgoingEmailProcessingResultCodeStatisticsContainer(string siteName, int countOfTotalOutgoingEmailMessagesProcessedForSite, int countOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode, int countOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode, int countOfOutgoingEmailMessagesForSiteWithNotProcessedResultCode)
    {
        _siteName = siteName;
        _countOfTotalOutgoingEmailMessagesProcessedForSite = countOfTotalOutgoingEmailMessagesProcessedForSite;
        _countOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode = countOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode;
        _countOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode = countOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode;
        _countOfOutgoingEmailMessagesForSiteWithNotProcessedResultCode = countOfOutgoingEmailMessagesForSiteWithNotProcessedResultCode;
    }

    public string SiteName => _siteName;
    public int CountOfTotalOutgoingEmailMessagesProcessedForSite => _countOfTotalOutgoingEmailMessagesProcessedForSite;
    public int CountOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode => _countOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode;
    public int CountOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode => _countOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode;
    public int CountOfOutgoingEmailMessagesForSiteWithNotProcessedResultCode => _countOfOutgoingEmailMessagesForSiteWithNotProcessedResultCode;

}
