/*
 * Reads and writes rows of the dbo.KbAttachments table through Dapper on the connection passed to
 * the base repository. Each method runs one parameterized statement and returns Dapper's task
 * without awaiting it.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.Models.KnowledgeBase;
using System;

namespace Obverel.Domain.DataAccess.Repository;

public class KBAttachmentRepository : DapperRepository, IAttachmentRepository<KBAttachment>
{
    public KBAttachmentRepository(IDbConnection connection, ILogger<KBAttachmentRepository> logger) : base(connection, logger)
    {

    }
    
	public Task<KBAttachment> GetAttachmentByID(int kbAttachmentID)
	{
		// QuerySingleAsync throws when no row or more than one row matches, so a missing ID
		// surfaces as an exception, not null.
		return _connection.QuerySingleAsync<KBAttachment>(
			@"SELECT * FROM [dbo].[KbAttachments] WHERE [KbAttachmentID] = @KbAttachmentID",
			new { KbAttachmentID = kbAttachmentID }
		);
	}
		
    public Task InsertAndSaveAsync(KBAttachment attachment)
    {
        // Dapper fills each @ parameter from the attachment property of the same name;
        // KbAttachmentID is not inserted.
        return _connection.ExecuteAsync(
            @"INSERT INTO [dbo].[KbAttachments] (ArticleNbr, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize) 
                VALUES (@ArticleNbr, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @FileSize) ",
            attachment
        );
    }
	
    public Task<IEnumerable<KBAttachment>> GetAttachmentsByEntityId(int articleNbr)
    {
        // The article number serves as the entity ID; no matching rows yield an empty sequence.
        return _connection.QueryAsync<KBAttachment>(
            @"SELECT * FROM [dbo].[KbAttachments] WHERE [ArticleNbr] = @ArticleNbr",
            new { ArticleNbr = articleNbr}
        );
    }	

    public async Task<bool> IsSharedAttachmentFileReferenced(string fileName)
    {
        return false;
    }

    public async Task<bool> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff)
    {
        return false;
    }
}
