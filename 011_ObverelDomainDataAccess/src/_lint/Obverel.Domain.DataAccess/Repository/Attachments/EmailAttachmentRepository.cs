/*
 * Reads a source record's attachments through the stored procedure spRetrieveEmailAttachments. The
 * async and blocking forms send the same two parameters and map each row's FileName and
 * OrigFileName columns by name.
 */
using Dapper;
using System.Data;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Attachments;

public class EmailAttachmentRepository : DapperRepository, IEmailAttachmentRepository
{
    public EmailAttachmentRepository(IDbConnection connection, ILogger<EmailAttachmentRepository> logger) : base(connection, logger)
    {
    }

    public Task<IEnumerable<EmailAttachment>> GetAttachmentsAsync(int sourceType, int sourceId) =>
        _connection.QueryAsync<EmailAttachment>("spRetrieveEmailAttachments", new
        {
            SourceType = sourceType,
            SourceID = sourceId
        }, commandType: CommandType.StoredProcedure);

    public IEnumerable<EmailAttachment> GetAttachments(int sourceType, int sourceId) =>
        _connection.Query<EmailAttachment>("spRetrieveEmailAttachments", new
        {
            SourceType = sourceType,
            SourceID = sourceId
        }, commandType: CommandType.StoredProcedure);

    /// <summary>
    /// Dapper fills these properties from result columns with matching names, so renaming either
    /// one leaves it null.
    /// </summary>
    public class EmailAttachment
    {
        public string FileName { get; set; }
        public string OrigFileName { get; set; }
    }
}
