/*
 * Holds the models for scheduled reports and queued CSV exports. These are the export queue status
 * codes, a JSON parameter triple, report metadata, email delivery settings, a schedule recipient's
 * details, and a queue row that carries the export file together with its delivery and retry
 * state.
 */
namespace Obverel.Domain.DataAccess.Models;
/// <summary>
/// Values start at 1, so an uninitialized zero matches no named status; for example, a
/// default-constructed value is neither Ready nor Success.
/// </summary>
public enum QueryExportQueueStatus
{
    Ready = 1,
    Success = 2,
    Error = 3
}

/// <summary>
/// The property names are lower case as written, and renaming them changes any mapping that matches
/// by name.
/// </summary>
public class JsonParameter
{
    public string? param { get; set; }
    public string? typ { get; set; }
    public string? val { get; set; }
}

/// <summary>
/// Ids and text are nullable, while Id, Shared and both the created and updated timestamps are not,
/// so a row must supply those.
/// </summary>
public class ReportInfo
{
    public int? AccountId { get; set; }
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? Data { get; set; }
    public int? AccessLevel { get; set; }
    public string? TableName { get; set; }
    public bool Shared { get; set; }
    public int? XOrgId { get; set; }
    public string? CreatedByUser { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public string? UpdatedByUser { get; set; }
    public DateTime UpdatedDateTime { get; set; }
    // Distributed Reports
    public DateTime? EffectiveUpdatedDateTime { get; set; }
    public string? EffectiveUpdatedByUser { get; set; }
}

public class CsvEmailParameters
{
    public string? ReportsFromEmailAddress { get; set; }
    public string? EmailSmtpServerAddress { get; set; }
    public int EmailSmtpServerPort { get; set; }
    public string? EmailSmtpUsername { get; set; }
    public string? EmailSmtpPassword { get; set; }
    public int MaxEmailsPerConnection { get; set; }
    public int CsvExportsQueueProcessingMaxMinutes { get; set; }
    public int EmailReportsMaxPerMinute { get; set; }
    public bool UseSslForEmail { get; set; }
    public string? InstanceId { get; set; }
    public bool DisableNewPickNextVisibilityAccessLogic { get; set; }
}

public class RecipientInfo
{
    public string? ReportDistributionName { get; set; }
    public string? ReportScheduleName { get; set; }
    public string? Dosage { get; set; }
    public string? RepeatInterval { get; set; }
    public string? InstanceName { get; set; }
    public string? Interval { get; set; }
    /// <summary>
    /// StartTime is a TimeSpan rather than a DateTime, so it holds no date part.
    /// </summary>
    public TimeSpan StartTime { get; set; }
    public string? Days { get; set; }
    public string? Every { get; set; }
    public string? Email { get; set; }
    public int? UserId { get; set; }
    public int ScheduleId { get; set; }
    public int AccessLevel { get; set; }
    public string? Login { get; set; }
    public int ReportId { get; set; }
}

public class QueryExportQueueItem
{
    /// <summary>
    /// The per-row Guid, distinct from ProcessId, which groups rows for GetQueuedCsvExports and
    /// MarkAllQueuedCsvExportsAsProcessed.
    /// </summary>
    public Guid Id { get; set; }
    public string? Filename { get; set; }
    // maximum data we seem to have previously worked with was
    // 481274 chars and 844358 bytes which modulo 3 is zero so doesn't
    // add unnecessary padding.  Good through 768 MB which more than
    // covers most reports.
    public string? BinaryData { get; set; }
    public string? Description { get; set; }

    // what do we do?
    public Guid ProcessId { get; set; }
    public string? RenderingFormat { get; set; }
    public string? RenderingParameters { get; set; }
    public string? EmailToAddresses { get; set; }
    public string? EmailSubject { get; set; }
    public string? EmailBody { get; set; }

    // housekeeping
    public string? Status { get; set; }
    /// <summary>
    /// Status is held as text here, while the mark-processed calls in IReportsRepository take the
    /// QueryExportQueueStatus enum.
    /// </summary>
    public string? StatusMessage { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime LastAttemptedOn { get; set; }
    public int AttemptCount { get; set; }
    public int MaxAttempts { get; set; }
}
