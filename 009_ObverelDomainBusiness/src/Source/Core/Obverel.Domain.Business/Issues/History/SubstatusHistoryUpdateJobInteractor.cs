/*
 * Recomputes the working-time duration, in minutes, of substatus history records as a job run.
 * UpdateDurationMinutesAsync reads the system time zone from the application feature state and
 * initializes the working-hours calculator with it before any elapsed time is computed. It then
 * asks the repository for one batch of at most 2000 duration contexts and turns each into an
 * update entry. It writes all the entries with a single SetDurationMinutes call. Cancellation and
 * other exceptions are logged and rethrown, so an exception raised before that call leaves nothing
 * written by the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.TimeOpen;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Obverel.Domain.Models.Substatuses;
using Microsoft.Extensions.Logging;
using IssueSubstatusHistory = Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.Domain.Business.Issues.History;
public class SubstatusHistoryUpdateJobInteractor : ISubstatusHistoryUpdateJobInteractor
{
    private readonly ILogger<SubstatusHistoryUpdateJobInteractor> _logger;
    private readonly IWorkingHoursInteractor _workingHoursInteractor;
    private readonly ISubstatusHistoryUpdateJobRepository _issueSubstatusHistoryJobRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    /// <summary>
    /// Used both as the fetch size requested from the repository and as a hard cap on how many
    /// fetched records are processed.
    /// </summary>
    private const int _maxBatchSize = 2000;

    public SubstatusHistoryUpdateJobInteractor(
        ILogger<SubstatusHistoryUpdateJobInteractor> logger,
        IWorkingHoursInteractor workingHoursInteractor,
        ISubstatusHistoryUpdateJobRepository issueSubstatusHistoryJobRepository,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _logger = logger;
        _workingHoursInteractor = workingHoursInteractor;
        _issueSubstatusHistoryJobRepository = issueSubstatusHistoryJobRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    /// <summary>
    /// Returns the number of update entries produced. When the batch is empty the result is 0 and
    /// SetDurationMinutes is not called.
    /// </summary>
    public async Task<int> UpdateDurationMinutesAsync(CancellationToken cancellationToken)
    {
        var startTime = DateTime.UtcNow;
        _logger.LogInformation("Starting substatus history duration update");

        LogAdapter.Trace(_logger, "Starting substatus history duration update at {StartTime}", startTime);

        try
        {
            var applicationFeatureState = await _applicationParameterInteractor.GetApplicationFeatureState();
            await _workingHoursInteractor.Init(applicationFeatureState.SystemTimeZoneName);
            var durations = new List<UpdateSubstatusDurationMinutes>();

            // Process histories in batches
            await ProcessHistoriesBatchAsync(
                () => _issueSubstatusHistoryJobRepository.GetContextForBackdatedHistory(_maxBatchSize),
                durations,
                cancellationToken);

            // Checked again after processing, so a cancellation requested during the calculation
            // stops the run before any records are written.
            cancellationToken.ThrowIfCancellationRequested();

            // Update all records with calculated durations
            if (durations.Any())
            {
                _logger.LogInformation("Updating {RecordCount} substatus history records with duration minutes",
                    durations.Count);
                await _issueSubstatusHistoryJobRepository.SetDurationMinutes(durations);
            }

            var duration = DateTime.UtcNow - startTime;
            _logger.LogInformation(
                "Completed substatus history duration update. Processed {RecordCount} records in {Duration:mm\\:ss\\.fff}",
                durations.Count, duration);
            return durations.Count;
        }
        catch (OperationCanceledException)
        {
            _logger.LogInformation("Substatus history duration update was cancelled");
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating substatus history duration");
            throw;
        }
    }

    /// <summary>
    /// getHistories is invoked exactly once, so each run handles a single batch. The computed
    /// entries are appended to the caller's durations list rather than returned.
    /// </summary>
    private async Task ProcessHistoriesBatchAsync(
        Func<Task<IEnumerable<SubstatusDurationContext>>> getHistories,
        List<UpdateSubstatusDurationMinutes> durations,
        CancellationToken cancellationToken)
    {
        DateTime batchStartTime = DateTime.UtcNow;
        LogAdapter.Trace(_logger, "Retrieving batch of substatus history at {BatchStartTime}", batchStartTime);

        var debugHistories = (await getHistories()).ToList();

        LogAdapter.Trace(_logger, "Retrieved {TotalIssues} substatus history records", debugHistories.Count);

        // Caps the batch even if the repository returns more than requested. For example, 2500
        // fetched records give totalHistories of 2000, and the remaining 500 are not processed in
        // this run.
        int totalHistories = Math.Min(debugHistories.Count, _maxBatchSize);

        List<SubstatusDurationContext> histories = debugHistories
            .Take(totalHistories)
            .ToList();

        _logger.LogInformation("Starting to process {TotalIssues} issue histories", totalHistories);

        cancellationToken.ThrowIfCancellationRequested();

        ProcessHistories(histories, durations, cancellationToken);

        TimeSpan batchDuration = DateTime.UtcNow - batchStartTime;
        _logger.LogInformation(
            "Finished processing {TotalIssues} issue histories in {Duration:mm\\:ss\\.fff}",
            totalHistories,
            batchDuration);
    }

    private void ProcessHistories(
        IEnumerable<SubstatusDurationContext> histories,
        List<UpdateSubstatusDurationMinutes> durations,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        
        // Created once and passed unchanged for every history; nothing in this loop adds rules to
        // it.
        var listOfPauseRules = new List<SubstatusPauseRule>();

        foreach (SubstatusDurationContext history in histories)
        {
            // Keeps the stored ticks and only marks the value as Local, so the clock time is not
            // shifted. The end date gets the same treatment in GetEndDate.
            var historyStartDate = new DateTime(history.StartDate.Ticks, DateTimeKind.Local);
            DateTime historyEndDate = GetEndDate(history);

            LogAdapter.Trace(_logger, "Calculating Time for History. HistoryID: {historyID}, Issue Number: {IssueId}, End Date: {EndDate}",
                history.Id, history.IssueIid, historyEndDate);

            IssueTimeOpen timeOpen = _workingHoursInteractor.GetElapsedHours(
                historyStartDate,
                historyEndDate,
                listOfPauseRules);

            // The int cast truncates TotalMinutes, so an adjusted open time of 90.9 minutes is
            // stored as 90.
            durations.Add(new UpdateSubstatusDurationMinutes
            {
                HistoryId = history.Id,
                DurationMinutes = (int)timeOpen.AdjustedOpen.TotalMinutes
            });
        }
    }

    /// <summary>
    /// Open histories use EndDate as stored. Closed histories whose EndDate equals
    /// DateTime.MinValue fall back to IssueClosedDate, and all other closed histories use EndDate.
    /// For example, a closed history with EndDate at MinValue and an issue closed at 14:00 ends at
    /// 14:00.
    /// </summary>
    private static DateTime GetEndDate(SubstatusDurationContext history)
    {
        return history.IsOpen
            ? new DateTime(history.EndDate.Ticks, DateTimeKind.Local)
            : history.EndDate == DateTime.MinValue
                ? new DateTime(history.IssueClosedDate.Ticks, DateTimeKind.Local)
                : new DateTime(history.EndDate.Ticks, DateTimeKind.Local);
    }
}
