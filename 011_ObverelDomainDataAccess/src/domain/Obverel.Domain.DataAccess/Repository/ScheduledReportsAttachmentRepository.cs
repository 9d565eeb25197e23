using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.Models.Base;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
/// Obverel.Domain.DataAccess repository to handle
/// all queries against ReportDistributionLog.
/// </summary>
public class ScheduledReportsAttachmentRepository : DapperRepository
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ScheduledReportsAttachmentRepository"/> class.
    /// </summary>
    /// <param name="connection">
    /// A representation of the connection to the database.
    /// </param>
    /// <param name="logger">
    /// An instance of an ILogger for ScheduledReportsAttachmentRepository.
    /// </param>
    public ScheduledReportsAttachmentRepository(IDbConnection connection, ILogger<ScheduledReportsAttachmentRepository> logger)
        : base(connection, logger)
    { }

    /// <inheritdoc/>
    public Task<IEnumerable<AttachmentBase>> GetAttachmentsByEntityId(
      int scheduledReportId)
    {
        // Log columns are aliased to AttachmentBase property names. RptLogID and RptLogFileName
        // each feed two properties, and FileSize is always 0.
        Query q = new Query("ReportDistributionLog AS rdl")
            .Select("rdl.RptLogID", "rdl.RptLogID AS AttachmentID")
            .Select("rdl.RptLogFileName AS FileName", "rdl.RptLogFileName AS OrigFileName")
            .Select("rdl.RptLogUserID AS CreatedBy", "rdl.RptLogDate AS CreatedDate")
            .SelectRaw("0 AS FileSize")
            .Where("rdl.RptSchID", scheduledReportId);

        SqlResult results = Compile(q);

        return _connection.QueryAsync<AttachmentBase>(
            results.Sql,
            results.NamedBindings);
    }
}
