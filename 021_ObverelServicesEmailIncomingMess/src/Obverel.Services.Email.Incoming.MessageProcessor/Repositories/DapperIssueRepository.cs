/*
 * Persists and reads issues for incoming email processing through Dapper on one shared
 * IDbConnection, mixing stored procedure calls, inline T-SQL constants and one SqlKata-built
 * query. New issues go through SaveIssue, which inserts the issue, then its first note, then its
 * SLA row. Existing issues are read with GetExistingIssueByIssueId and changed through token
 * updates, notes, substatus rules, closing and attachments. Note text longer than 7000 characters
 * is stored as a head in the note row plus ordered chunks inserted by sp_NotesMore_Ins.
 * Attachments are handed to the file-system interactor under a fresh GUID before their row is
 * inserted, and the access check uses a per-call temporary table name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Dapper.Contrib.Extensions;
using HtmlAgilityPack;
using Obverel.Domain.Licensing.Common;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using MessageTokenFieldsToUpdate = Obverel.Services.Email.Incoming.MessageProcessor.MessageToken.FieldsToUpdate;
using SqlKata.Compilers;
using Obverel.Services.Email.Common.ExtensionMethods;
using System.Security.Cryptography;
using System.Text;
using NewIssueType = Obverel.Services.Email.Incoming.MessageProcessor.NewIssue;
using ExistingIssueType = Obverel.Services.Email.Incoming.MessageProcessor.ExistingIssue;
using SubstatusRuleResultType = Obverel.Services.Email.Incoming.MessageProcessor.Repositories.SubstatusRuleResult;
using NoteType = Obverel.Services.Email.Incoming.MessageProcessor.Note;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

/// <summary>
/// _connection and Logger come from DapperBase, which receives them in the constructor. Every
/// public method here brackets its work with LogEntry and LogExit calls.
/// </summary>
public class DapperIssueRepository : DapperBase, IIssueRepository
{
    //Max length that issue descriptions and notetexts can be inserted at one time
    private const int _sizeToSplitNote = 7000;

    // Below SQLs do not have equivalent stored procedures
    const string _sqlToInsertAttachments = @"INSERT Attachments
            (
                IssueNbr,
                FileName,
                OrigFileName,
                CreatedBy,
                CreatedDate,
                FileSize,
                FileHash,
                FileHashVersion
            )
            VALUES
            (
                @IssueNbr,
                @FileId,
                @OriginalFileName,
                @UserID,
                GETDATE(),
                @FileSize,
                @FileHash,
                @FileHashVersion
            )";

    // Returns true if an IssueNbr is a Global Issue, i.e. it has linked issues and a non-zero GlobalViewID
    const string _sqlToQueryIsGlobalIssue = @"SELECT CASE WHEN EXISTS (SELECT GlobalIssueNbr FROM IssuesGlobalLinks WHERE GlobalIssueNbr = @IssueNbr)
                  AND EXISTS(SELECT GlobalViewID FROM Issues WHERE ISNULL(GlobalViewID, 0) <> 0 AND IssueNbr = @IssueNbr)
                  THEN 1 ELSE 0 END AS IsGlobalIssue";

    // Returns all the child issues of an issue
    const string _sqlToQueryChildIssueNumbers = @"SELECT ChildIssueNbr FROM IssuesGlobalLinks WHERE GlobalIssueNbr = @issueNbr AND ChildIssueNbr<>0 AND ChildIssueNbr<> GlobalIssueNbr";

    /// <summary>
    /// Copies every attachment row of a quick pick onto the issue, keeping each row's FileName,
    /// creator, privacy flag and hash but stamping a new CreatedDate. The OUTPUT clause collects
    /// the inserted ids so the batch can return their count, which is 0 when the quick pick has no
    /// attachments.
    /// </summary>
    const string _sqlToCopyAttachmentsToIssue = @"
            DECLARE @InsertedIds TABLE (AttachmentID INT);
            INSERT INTO Attachments
                (IssueNbr, FileName, OrigFileName, CreatedBy, CreatedDate, FileSize, IsPrivate, FileHash, FileHashVersion)
                OUTPUT INSERTED.AttachmentID INTO @InsertedIds
                SELECT @issueNbr, FileName, OrigFileName, CreatedBy, GETDATE(), FileSize, IsPrivate, FileHash, FileHashVersion
                    FROM QuickPickAttachments
                    WHERE QuickPickID = @quickPickId;
            SELECT COUNT(*) FROM @InsertedIds;
        ";

    /// <summary>
    /// Turns each notification row of the quick pick into an issue subscription. SubscriptionType
    /// finds the id of the type named 'Issue', QuickPickNotification joins to Users to swap UserID
    /// for UserNbr, and Metadata packs the flags into one JSON object per row. FOR JSON PATH nests
    /// the dotted aliases, giving {"Email":{"Submit":...},"Page":{...}} and omitting NULL columns.
    /// The semicolon before WITH ends the DECLARE, as a CTE requires. OUTER APPLY keeps rows even
    /// when no 'Issue' type exists, leaving TypeIid null. The final SELECT returns the inserted
    /// count.
    /// </summary>
    const string _sqlToCopyDistributionListMembersToIssue = @"
            DECLARE @InsertedIds TABLE (Id INT);

            ;WITH SubscriptionType AS
            (
	            SELECT [st].[Id] [TypeIid] FROM [SubscriptionTypes] [st] WHERE [st].[Name] = 'Issue'
            )
            , QuickPickNotification AS
            (
	            SELECT
		            [qpen].[RecordID],
		            [u].[UserNbr] [UserIid],
		            [qpen].[FromAddress],
		            [qpen].[SubmitEmail],
		            [qpen].[SubmitPage],
		            [qpen].[AssignEmail],
		            [qpen].[AssignPage],
		            [qpen].[NoteEmail],
		            [qpen].[NotePage],
		            [qpen].[CloseEmail],
		            [qpen].[ClosePage],
		            [qpen].[EscalateEmail],
		            [qpen].[EscalatePage],
		            [qpen].[NextActionEmail],
		            [qpen].[NextActionPage]
	            FROM [QuickPickEmailNotification] [qpen]
	            INNER JOIN [Users] [u] ON [qpen].[UserID] = [u].[UserID]
	            WHERE [qpen].[Value] = TRY_CONVERT(INT, @quickPickId)
            )
            , Metadata AS
            (
	            SELECT
	            [q].[RecordID],
	            [Metadata] = (
		            SELECT
			            [q].[SubmitEmail] AS [Email.Submit],
			            [q].[AssignEmail] AS [Email.Assign],
			            [q].[NoteEmail] AS [Email.Note],
			            [q].[CloseEmail] AS [Email.Close],
			            [q].[NextActionEmail] AS [Email.NextAction],
			            [q].[EscalateEmail] AS [Email.Escalate],
			            [q].[SubmitPage] AS [Page.Submit],
			            [q].[AssignPage] AS [Page.Assign],
			            [q].[NotePage] AS [Page.Note],
			            [q].[ClosePage] AS [Page.Close],
			            [q].[NextActionPage] AS [Page.NextAction],
			            [q].[EscalatePage] AS [Page.Escalate]
		            FOR JSON PATH, WITHOUT_ARRAY_WRAPPER
	            )
	            FROM [QuickPickNotification] [q] 
            )   
            INSERT INTO [Subscriptions] ([UserIid], [TypeIid], [ValueIid], [IsDeleted], [FromAddress], [ModifiedBy], [ModifiedDate], [Metadata])
            OUTPUT [INSERTED].[Id] INTO @InsertedIds
            SELECT
	            [q].[UserIid],
	            [st].[TypeIid],
	            @IssueNbr,
	            0,
	            [q].[FromAddress],
	            'Admin',
	            GETDATE(),
	            [m].[Metadata]
            FROM [QuickPickNotification] [q]
            LEFT OUTER JOIN [Metadata] [m] ON [q].[RecordID] = [m].[RecordID]
            OUTER APPLY [SubscriptionType] [st]

            SELECT COUNT(*) FROM @InsertedIds;
        ";

    /// <summary>
    /// INSERT ... EXEC captures the single result set of sp_EmailNotification_Chk, so the batch can
    /// return its RecordFound value as an ordinary query. The procedure's result must therefore
    /// have exactly one column that converts to BIT. When it returns no row, the caller's
    /// QueryFirstOrDefaultAsync&lt;bool&gt; yields false.
    /// </summary>
    const string _sqlToCheckIfAccessIsDueOnlyToDistributionList = @"
            DECLARE @AccessOnlyByDistributionList TABLE (RecordFound BIT);
            INSERT INTO @AccessOnlyByDistributionList
                EXEC sp_EmailNotification_Chk @UserId = @userIdParam, @IssueNbr = @issueNbrParam;
            SELECT RecordFound FROM @AccessOnlyByDistributionList;
        ";

    /// <summary>
    /// {0} is replaced by a 32-digit GUID so each call reads its own global temporary table,
    /// because ## tables are visible to every session and a shared name would mix concurrent
    /// checks. The SELECT reads that table, so the procedure must create it from the same TempId.
    /// The batch returns 1 if any row is present and then drops the table so it does not outlive
    /// the call.
    /// </summary>
    const string _sqlTemplateToCheckIfAllowedIssueForUser = @"
            EXEC sp_allowedissuenbrs_gen @UserId = @userIdParam, @TempId = @uniqueTempTableIdParam, @IssueNbr = @issueNbrParam;
            SELECT CASE WHEN EXISTS(SELECT IssueNbr FROM [##AllowedIssueNbrs{0}]) THEN 1 ELSE 0 END;
            IF OBJECT_ID('##AllowedIssueNbrs{0}') IS NOT NULL
            BEGIN
                DROP TABLE[##AllowedIssueNbrs{0}];
            END;
        ";

    // File System Interactor - wraps all file I/O
    private readonly FileSystemInteractor _fileSystemInteractor;

    /// <summary>
    /// The connection and logger go to DapperBase. The interactor is kept for storing and hashing
    /// attachment files.
    /// </summary>
    public DapperIssueRepository(IDbConnection connection, ILogger<DapperIssueRepository> logger, FileSystemInteractor fileSystemInteractor) : base(connection, logger)
    {
        _fileSystemInteractor = fileSystemInteractor;
        logger.LogEntry();
        logger.LogExit();
    }

    /// <summary>
    /// Creates an issue in three dependent steps. The insert procedure returns the new issue
    /// number, and both the first note and the SLA row need that number, so the order cannot
    /// change.
    /// </summary>
    public async Task<int> SaveIssue(NewIssueType issue)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { issue });

        var parameters = await GenerateParametersForIemInsertIssue(issue);

        // The first returned row is mapped to IemIssuesNotesInsertResult. Its CreatedIssueNbr
        // feeds every later step and is the return value.
        var result = await _connection.QueryFirstOrDefaultAsync<IemIssuesNotesInsertResult>("sp_IEM_IssuesNotes_Ins", parameters, commandType: CommandType.StoredProcedure);
        // The description becomes the issue's first note; token replacement and splitting happen
        // inside SaveNote.
        await SaveNote(issue, result.CreatedIssueNbr);
        // SeverityId is used only here, to create the SLA record once the issue number exists.
        await _connection.ExecuteAsync("sp_IEM_SLA_Ins", new { issueNbr = result.CreatedIssueNbr, severityIid = issue.SeverityId }, commandType: CommandType.StoredProcedure);

        Logger.LogInformation("Issue #{issueNbr} saved to database successfully", result.CreatedIssueNbr);

        Logger.LogOutgoingValues(new { result.CreatedIssueNbr });
        Logger.LogExit();
        return result.CreatedIssueNbr;
    }

    /// <summary>
    /// Sends the token-derived values in one procedure call. The issue supplies only its number and
    /// open state; priority, substatus, assignees, location and user-defined fields come from
    /// fieldsToUpdate.
    /// </summary>
    public async Task UpdateIssueWithTokenData(ExistingIssueType issue, MessageTokenFieldsToUpdate fieldsToUpdate, string updatingUserId)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { updatingUserId, issue });

        var parameters = GenerateParametersForIemUpdateIssueWithTokenData(issue, fieldsToUpdate, updatingUserId);

        await _connection.QueryFirstOrDefaultAsync<Task>("sp_IEM_UpdateIssueWithTokenData", parameters, commandType: CommandType.StoredProcedure);

        Logger.LogInformation("Issue #{issueNbr} updated with tokens (pending successful processing of IEM Issue).", issue.IssueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// Which tasks count as remaining is decided by sp_IssuesTasks_CancelRemaining. This method
    /// only passes the issue number and the user.
    /// </summary>
    public async Task CancelRemainingTasks(int issueNbr, string initiatingUserId)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { issueNbr, initiatingUserId });

        var parameters = GenerateParametersForCancelRemainingTasks(issueNbr, initiatingUserId);

        await _connection.ExecuteAsync("sp_IssuesTasks_CancelRemaining", parameters, commandType: CommandType.StoredProcedure);

        Logger.LogInformation("Any remaining tasks on Issue #{issueNbr} have been canceled (pending successful processing of IEM Issue).", issueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// The close arguments are built in GenerateParametersForClose; causeId may be null.
    /// </summary>
    public async Task Close(string initiatingUserId, int issueNbr, int? causeId)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { issueNbr, initiatingUserId });

        var parameters = GenerateParametersForClose(initiatingUserId, issueNbr, causeId);

        await _connection.ExecuteAsync("sp_Issue_Close", parameters, commandType: CommandType.StoredProcedure);

        Logger.LogInformation("Issue #{issueNbr} has been closed (pending successful processing of IEM Issue).", issueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// Runs the rule procedure with Action 'Close'. ExecuteAsync discards any rows it returns, so
    /// only its side effects matter here.
    /// </summary>
    public async Task ApplyCloseSubstatusRules(string initiatingUserId, int issueNbr, int? subStatusId)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { issueNbr, initiatingUserId });

        var parameters = GenerateParametersForApplyCloseSubstatusRules(initiatingUserId, issueNbr, subStatusId);

        await _connection.ExecuteAsync("sp_IEM_SubstatusRuleProcess_Sel", parameters, commandType: CommandType.StoredProcedure);

        Logger.LogInformation("Any Close Substatus Rules have been processed for Issue #{issueNbr} (pending successful processing of IEM Issue).", issueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// Asks the rule procedure, with Action 'EditCustom', which substatus rule fits the edit
    /// described by the flags. The first row is mapped to SubstatusRuleResultType, and the type's
    /// default comes back when no row is returned.
    /// </summary>
    public async Task<SubstatusRuleResultType> GetApplicableSubstatusRule(string initiatingUserId, ExistingIssueType issue, bool hasAssignedToUpdated, bool hasNextActionUpdated, bool withNote)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { initiatingUserId, issue, hasAssignedToUpdated, hasNextActionUpdated, withNote });

        var parameters = GenerateParametersForGetApplicableSubstatusRule(initiatingUserId, issue, hasAssignedToUpdated, hasNextActionUpdated, withNote);

        var result = await _connection.QueryFirstOrDefaultAsync<SubstatusRuleResultType>("sp_SubstatusRuleProcess_Sel", parameters, commandType: CommandType.StoredProcedure);

        Logger.LogInformation("Getting applicable Substatus Rule.");

        Logger.LogExit();

        return result;
    }

    /// <summary>
    /// The substatus change is recorded with the user fixed to 'System', whichever user triggered
    /// it.
    /// </summary>
    public async Task ApplyUpdateIssueSubstatusRules(int issueNbr, int subStatusId, bool withNote)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { issueNbr, subStatusId, withNote });

        var parameters = GenerateParametersForUpdateExistingIssueSubstatusRules(issueNbr, subStatusId, withNote);

        await _connection.ExecuteAsync("sp_Issue_SubStatusID_Upd", parameters, commandType: CommandType.StoredProcedure);

        Logger.LogInformation("Any Note, Next Action, or Assigning Substatus Rules have been processed for Issue #{issueNbr} (pending successful processing of IEM Issue).", issueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// Builds the read with SqlKata and runs the compiled SQL and named bindings through Dapper.
    /// Column aliases such as Subject and SubType1Id must therefore match ExistingIssueType's
    /// member names.
    /// </summary>
    public async Task<ExistingIssueType> GetExistingIssueByIssueId(int issueNbr)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(issueNbr);

        // Left joins keep the issue row when a referenced user is missing. CreatedBy is the
        // entering user's UserId, while AssignedToIid and NextActionedToIid are re-read as UserNbr
        // from the joined row, so an id with no Users row comes back null. IIF maps IsOpen = 1 to
        // 'Open' and anything else, NULL included, to 'Closed'.
        var sql = new SqlKata.Query("Issues AS i")
            .Select(
                "i.IssueNbr",
                "i.SubStatusId",
                "i.IssueDescription AS Subject",
                "i.IssueTypeId",
                "i.IssueSubTypeID AS SubType1Id",
                "i.IssueSubType2ID AS SubType2Id",
                "i.IssueSubType3ID AS SubType3Id",
                "i.IssueSubType4ID AS SubType4Id",
                "i.PriorityId",
                "i.CauseId",
                "i.ClassId",
                "i.BypassGlobal"
            )
            .SelectRaw("IIF(IsOpen = 1, 'Open', 'Closed') AS Status")
            .LeftJoin("Users AS user_enter", "user_enter.UserNbr", "i.EnteredByIid", "=")
            .Select("user_enter.UserId AS CreatedBy")
            .LeftJoin("Users AS user_nextaction", "user_nextaction.UserNbr", "i.NextActionedToIid", "=")
            .Select("user_nextaction.UserNbr AS NextActionedToIid")
            .LeftJoin("Users AS user_assigned", "user_assigned.UserNbr", "i.AssignedToIid", "=")
            .Select("user_assigned.UserNbr AS AssignedToIid")
            .Where("i.IssueNbr", issueNbr);

        var sqlResult = Compile(sql);
        // When no issue has that number, QueryFirstOrDefaultAsync returns the type's default
        // instead of throwing.
        var existing = await _connection.QueryFirstOrDefaultAsync<ExistingIssueType>(sqlResult.Sql, sqlResult.NamedBindings);

        Logger.LogOutgoingValues(new { existing });

        Logger.LogExit();

        return existing;
    }

    /// <summary>
    /// Stores the file under a new random GUID rather than the sender's file name, so two
    /// attachments with the same name do not share a stored name. The file goes to the interactor
    /// first because InsertAttachmentsForIssue hashes it by that GUID before writing the row.
    /// </summary>
    public async Task MapAttachmentToIssue(int issueNbr, string userId, Attachment attachment)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { issueNbr, userId, attachment });

        var filename = Guid.NewGuid();

        _fileSystemInteractor.MapAttachmentsToIssue(issueNbr, userId, attachment, filename);

        await InsertAttachmentsForIssue(issueNbr, attachment, userId, filename);

        Logger.LogInformation("Successfully inserted {attachmentName} into the attachments folder and linked it to Issue #{issueNbr} (pending successful processing of IEM Issue).", attachment.Name, issueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// Inserts a note on an existing issue and returns its id. The note row holds at most 7000
    /// characters, and the rest is added by SaveNotesForNotesMore using the returned id.
    /// </summary>
    public async Task<int> SaveNoteForIssue(NoteType note, ExistingIssueType issue, bool reopen)
    {
        Logger.LogEntry();

        Logger.LogIncomingValues(new { note, issue, reopen });

        int noteId = 0;

        // Unlike SaveNote, this path sends note.Text as given, without calling
        // Clr_ReplaceIssueTokens.
        var result = await _connection.QueryFirstOrDefaultAsync<IemNotesInsertResult>("sp_IEM_Notes_Ins", await GenerateParametersForInsertNote(note, issue, reopen), commandType: CommandType.StoredProcedure);
        noteId = result.CreatedNoteID;

        await SaveNotesForNotesMore(note.Text, noteId);

        Logger.LogInformation("Note added to Issue #{issueNbr} (pending successful processing of IEM Issue).", issue.IssueNbr);

        Logger.LogOutgoingValues(new { noteId });

        Logger.LogExit();

        return noteId;
    }

    /// <summary>
    /// Stores a new issue's description as its first note: public, FirstNote true, with no time
    /// logged. Tokens are replaced before the length check, so the 7000-character cut is measured
    /// on the replaced text. The same replaced text is passed on for the overflow chunks, so the
    /// head and the chunks line up.
    /// </summary>
    private async Task SaveNote(NewIssueType issue, int issueNbr)
    {
        var noteText = await ReplaceTokensInNoteText(issue.Description, issueNbr);
        var argsSave = new
        {
            CreatedBy = issue.SubmittedBy.Id,
            NoteHours = 0,
            NoteMinutes = 0,
            IssueNbr = issueNbr,
            NotePrivate = false,
            FirstNote = true,
            NoteText = noteText.Length > _sizeToSplitNote ? noteText.Substring(0, _sizeToSplitNote) : noteText,
            SendEmail = 0,
            IsOpen = true,
            Reopen = false,
            IsRichText = await IsRichTextEnabled(),
            IsSystemNote = false
        };

        // ExecuteScalarAsync<int> takes the first column of the procedure's first row as the new
        // note id.
        var noteId = await _connection.ExecuteScalarAsync<int>("sp_IEM_Notes_Ins", argsSave, commandType: CommandType.StoredProcedure);

        await SaveNotesForNotesMore(noteText, noteId);
    }

    /// <summary>
    /// Has Clr_ReplaceIssueTokens rewrite tokens in the text and returns the NewNoteText output
    /// parameter. That parameter is declared with size -1 so that text of any length fits. UserId
    /// is sent as null with a 50-character limit.
    /// </summary>
    private async Task<string> ReplaceTokensInNoteText(string noteText, int issueNbr)
    {
        // Injection-safe parameters for the output via Dapper
        var parameters = new DynamicParameters();
        parameters.Add("NoteText", value: noteText);
        parameters.Add("IssueNbr", value: issueNbr);
        parameters.Add("UserId", null, DbType.String, size: 50);
        parameters.Add("NewNoteText", null, DbType.String, ParameterDirection.Output, -1);

        await _connection.ExecuteAsync("Clr_ReplaceIssueTokens", param: parameters, commandTimeout: null, commandType: CommandType.StoredProcedure);

        return parameters.Get<string>("NewNoteText");
    }

    /// <summary>
    /// Writes the part of the note beyond the first 7000 characters as consecutive chunks of up to
    /// 7000 characters, numbered from 1. For 15000 characters, chunk 1 is characters 7000–13999 and
    /// chunk 2 is the last 1000; the loop then stops because splitStart reaches 21000. Text of 7000
    /// characters or fewer inserts nothing, and a null note throws NullReferenceException.
    /// </summary>
    private async Task SaveNotesForNotesMore(string note, int noteId)
    {
        int splitStart = _sizeToSplitNote;
        int displayOrder = 1;

        while (splitStart < note.Length)
        {
            // Math.Min keeps the final chunk from running past the end of the text.
            int restOf = Math.Min(note.Length - splitStart, _sizeToSplitNote);

            await _connection.ExecuteAsync(
                "sp_NotesMore_Ins",
                GenerateParametersForInsertNotesMore(noteId, note.Substring(splitStart, restOf), displayOrder),
                commandType: CommandType.StoredProcedure
                );

            splitStart += _sizeToSplitNote;
            displayOrder++;
        }
    }

    /// <summary>
    /// Returns each linked ChildIssueNbr, leaving out zero and the issue itself. An issue with no
    /// link rows yields an empty sequence.
    /// </summary>
    public async Task<IEnumerable<int>> GetChildIssueNumbers(int issueNbr)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { issueNbr });

        var result = await this._connection.QueryAsync<int>(_sqlToQueryChildIssueNumbers, new { issueNbr }, commandType: CommandType.Text);
        Logger.LogExit();
        return result;
    }

    /// <summary>
    /// Returns true only when the issue both has global link rows and has a non-zero GlobalViewID;
    /// either condition alone gives false.
    /// </summary>
    public async Task<bool> IsGlobalIssue(int issueNbr)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { issueNbr });

        bool isGlobal = await _connection.ExecuteScalarAsync<bool>(_sqlToQueryIsGlobalIssue, new { issueNbr }, commandType: CommandType.Text);

        Logger.LogOutgoingValues(new { isGlobal });
        Logger.LogExit();
        return isGlobal;
    }

    public async Task<bool> DoesUserHaveAccessToIssue(string userId, int issueNbr)
    {
        // The GUID is formatted into the SQL text because a table name cannot be a parameter. It
        // is also passed as @TempId so the procedure builds the same name.
        var uniqueTempTableId = Guid.NewGuid().ToString("N");

        Logger.LogEntry();
        Logger.LogIncomingValues(new { userId, issueNbr });

        // Reads the first value of the first result set; a missing row gives false.
        bool valid = await _connection.QueryFirstOrDefaultAsync<bool>(
            string.Format(_sqlTemplateToCheckIfAllowedIssueForUser, uniqueTempTableId),
            new { userIdParam = userId, uniqueTempTableIdParam = uniqueTempTableId, issueNbrParam = issueNbr },
            commandType: CommandType.Text);

        Logger.LogOutgoingValues(new { valid });
        Logger.LogExit();

        return valid;
    }

    public async Task<bool> DoesUserHaveAccessToIssueOnlyDueToDistributionList(string userId, int issueNbr)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { userId, issueNbr });

        var uniqueTempTableId = Guid.NewGuid().ToString("N");

        bool doesAccessExistsviaSubscription = await _connection.QueryFirstOrDefaultAsync<bool>(
            _sqlToCheckIfAccessIsDueOnlyToDistributionList,
            new { userIdParam = userId, uniqueTempTableIdParam = uniqueTempTableId, issueNbrParam = issueNbr },
            commandType: CommandType.Text);

        Logger.LogOutgoingValues(new { doesAccessExistsviaSubscription });
        Logger.LogExit();

        return doesAccessExistsviaSubscription;
    }

    /// <summary>
    /// Copies the quick pick's attachment rows in one batch and logs how many were inserted.
    /// initiatingUserId only appears in the log, since each copied row keeps its own CreatedBy.
    /// </summary>
    public async Task CopyQuickPickAttachmentsToIssue(int quickPickId, int issueNbr, string initiatingUserId)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { quickPickId, issueNbr, initiatingUserId });

        int attachmentsCountCopied = await this._connection.ExecuteScalarAsync<int>(_sqlToCopyAttachmentsToIssue, new { issueNbr, quickPickId }, commandType: CommandType.Text);

        Logger.LogInformation("{countOfAttachmentsInserted} Attachment(s) from QuickPickId {quickPickId} have been copied to Issue # {issueNbr}", attachmentsCountCopied, quickPickId, issueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// Adds the quick pick's notification recipients to the issue as subscriptions and logs the
    /// inserted count; the SQL constant shows how each row is built.
    /// </summary>
    public async Task CopyQuickPickDistributionListToIssue(int quickPickId, int issueNbr)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { quickPickId, issueNbr });

        int subscriptionsCountCopied = await this._connection.ExecuteScalarAsync<int>(_sqlToCopyDistributionListMembersToIssue, new { issueNbr, quickPickId }, commandType: CommandType.Text);

        Logger.LogInformation("{countOfDistributionListMembersInserted} Subscriber(s) from QuickPickId {quickPickId} have been copied to Issue # {issueNbr}", subscriptionsCountCopied, quickPickId, issueNbr);

        Logger.LogExit();
    }

    /// <summary>
    /// Builds the arguments for a note on an existing issue. IsOpen reflects the issue's current
    /// status, FirstNote is false, and NoteText is cut to the first 7000 characters, which is
    /// exactly the part that SaveNotesForNotesMore skips.
    /// </summary>
    private async Task<DynamicParameters> GenerateParametersForInsertNote(NoteType note, ExistingIssueType issue, bool reopen)
    {
        var parameters = new DynamicParameters();

        var needsToBeSplit = note.Text.Length > _sizeToSplitNote;

        parameters.Add("CreatedBy", note.SubmittingUserId);
        parameters.Add("NoteHours", 0);
        parameters.Add("NoteMinutes", 0);
        parameters.Add("IssueNbr", issue.IssueNbr);
        parameters.Add("NotePrivate", false); // Email incoming is always public.
        parameters.Add("FirstNote", false);
        parameters.Add("NoteText", needsToBeSplit ? note.Text.Substring(0, _sizeToSplitNote) : note.Text);
        parameters.Add("SendEmail", 0);
        parameters.Add("IsOpen", issue.Status == IssueStatus.Open ? true : false);
        parameters.Add("Reopen", reopen);
        parameters.Add("IsRichText", await IsRichTextEnabled());

        return parameters;
    }

    /// <summary>
    /// A positional record, so Dapper maps the CreatedNoteID column of the procedure's first row
    /// through its constructor.
    /// </summary>
    private record IemNotesInsertResult(int CreatedNoteID);

    /// <summary>
    /// Arguments for one overflow chunk. DisplayOrder starts at 1 for the first chunk after the
    /// main note row.
    /// </summary>
    private static DynamicParameters GenerateParametersForInsertNotesMore(int createdNoteID, string noteText, int displayOrder)
    {
        var parameters = new DynamicParameters();

        parameters.Add("NoteID ", createdNoteID);
        parameters.Add("NoteText", noteText);
        parameters.Add("DisplayOrder", displayOrder);

        return parameters;
    }
    /// <summary>
    /// Hashes the stored file by its GUID and then inserts the attachment row, with FileHashVersion
    /// fixed at 1. The anonymous members supply the @ placeholders in the insert SQL; userId and
    /// fileHashVersion differ from them only in letter case. The rows returned by QueryAsync are
    /// discarded.
    /// </summary>
    private async Task InsertAttachmentsForIssue(int issueNbr, Attachment attachment, string userId, Guid filename)
    {
        var hash = _fileSystemInteractor.HashAttachment(filename);

        await _connection.QueryAsync(_sqlToInsertAttachments,
                new
                {
                    issueNbr,
                    FileId = filename,
                    OriginalFileName = attachment.Name,
                    userId,
                    attachment.FileSize,
                    FileHash = hash,
                    fileHashVersion = 1
                },
                commandType: CommandType.Text
            );
    }

    private static DynamicParameters GenerateParametersForCancelRemainingTasks(int issueNbr, string initiatingUserId)
    {
        var parameters = new DynamicParameters();

        parameters.Add("UserID", initiatingUserId);
        parameters.Add("IssueNbr", issueNbr);

        return parameters;
    }

    /// <summary>
    /// Sends null for both CloseDate and SubstatusID and records the fixed solution text 'Closed
    /// via IEM'. CauseID is sent as null when causeId has no value.
    /// </summary>
    private static DynamicParameters GenerateParametersForClose(string initiatingUserId, int issueNbr, int? causeId)
    {
        var parameters = new DynamicParameters();

        parameters.Add("UserID", initiatingUserId);
        parameters.Add("IssueNbr", issueNbr);
        parameters.Add("CloseDate", null);
        parameters.Add("IssueSolution", "Closed via IEM");
        parameters.Add("CauseID", causeId);
        parameters.Add("SubstatusID", null);

        return parameters;
    }

    /// <summary>
    /// Action 'Close' marks this as the close path for the rule procedure; SubstatusID may be null.
    /// </summary>
    private static DynamicParameters GenerateParametersForApplyCloseSubstatusRules(string initiatingUserId, int issueNbr, int? subStatusId)
    {
        var parameters = new DynamicParameters();

        parameters.Add("Action", "Close");
        parameters.Add("IssueNbr", issueNbr);
        parameters.Add("UserID", initiatingUserId);
        parameters.Add("SubstatusID", subStatusId);

        return parameters;
    }

    /// <summary>
    /// Action 'EditCustom' together with the AssignChange, NAChange and WithNote flags tells the
    /// procedure what changed in this edit. SubStatusID is the issue's current substatus.
    /// </summary>
    private static DynamicParameters GenerateParametersForGetApplicableSubstatusRule(string initiatingUserId, ExistingIssueType issue, bool hasAssignmentChanged, bool hasNextActionChanged, bool withNote)
    {
        var parameters = new DynamicParameters();

        parameters.Add("Action", "EditCustom");
        parameters.Add("IssueNbr", issue.IssueNbr);
        parameters.Add("UserID", initiatingUserId);
        parameters.Add("SubStatusID", issue.SubStatusId);
        parameters.Add("AssignChange", hasAssignmentChanged);
        parameters.Add("NAChange", hasNextActionChanged);
        parameters.Add("WithNote", withNote);

        return parameters;
    }

    private static DynamicParameters GenerateParametersForUpdateExistingIssueSubstatusRules(int issueNbr, int subStatusId, bool withNote)
    {
        var parameters = new DynamicParameters();

        parameters.Add("UserID", "System");
        parameters.Add("IssueNbr", issueNbr);
        parameters.Add("SubStatusID", subStatusId);
        parameters.Add("WithNote", withNote);

        return parameters;
    }
    /// <summary>
    /// Maps a new issue to the arguments for sp_IEM_IssuesNotes_Ins. The submitter is both UserID
    /// and EnteredBy, IsOpen is always true, and SubmittedDate is the server's local time from
    /// DateTime.Now. Only Subject is encoded, first by the legacy HTML encoder and then by a second
    /// character conversion; Description is passed as received.
    /// </summary>
    private async Task<DynamicParameters> GenerateParametersForIemInsertIssue(NewIssueType issue)
    {
        DateTime openDate = DateTime.Now;

        var parameters = new DynamicParameters();
        parameters.Add("OrganizationID", issue.OrganizationId);
        parameters.Add("UserID", issue.SubmittedBy.Id);
        parameters.Add("EnteredBy", issue.SubmittedBy.Id);
        parameters.Add("Subject", RemediateAspVsDotNetHtmlEncode.ConvertAdditionalCharactersToHtmlUnicodeEntitiesDoneByAspButNotDotNet(Obverel.Domain.Encoding.LegacyEncoding.StringAsHtml.Encode.Invoke(issue.Subject)));
        parameters.Add("ClassID", issue.ClassId);
        parameters.Add("Description", issue.Description);
        parameters.Add("SubStatusID", issue.SubStatusId);
        parameters.Add("IssueTypeID", issue.IssueTypeId);
        parameters.Add("SubID", issue.SubType1Id);
        parameters.Add("Sub2ID", issue.SubType2Id);
        parameters.Add("Sub3ID", issue.SubType3Id);
        parameters.Add("Sub4ID", issue.SubType4Id);
        parameters.Add("LocationIid", issue.LocationIid);
        parameters.Add("PriorityID", issue.PriorityId);
        parameters.Add("IsOpen", true);
        // The null-conditional access sends null when no assignee or next-action user is given.
        parameters.Add("AssignedTo", issue.AssignedTo?.Id);
        parameters.Add("NextActionBy", issue.NextActionedTo?.Id);
        parameters.Add("IsRichText", await IsRichTextEnabled());
        parameters.Add("SubmittedDate", openDate);
        parameters.Add("QuickPickID", issue.QuickPickId);
        parameters.Add("@DefaultAssignTo", issue.DefaultAssignedTo);

        // The user-defined fields travel as a single table-valued parameter.
        AddUserDefinedFieldsToParameters(parameters, issue.UserDefinedFields);

        return parameters;
    }

    /// <summary>
    /// Reads the UseRichEdit setting on every call. QuerySingleAsync throws unless exactly one row
    /// exists, and the value must convert to bool. SaveIssue reaches this twice: once for the issue
    /// and once for its first note.
    /// </summary>
    private async Task<bool> IsRichTextEnabled()
    {
        return await this._connection.QuerySingleAsync<bool>(@"SELECT ParameterValue FROM Parameters WHERE Parameter = 'UseRichEdit'");
    }

    /// <summary>
    /// The issue contributes only IssueNbr and its open state. Assignees are sent by Iid and are
    /// null when fieldsToUpdate has no AssignedTo or NextActionedTo.
    /// </summary>
    private static DynamicParameters GenerateParametersForIemUpdateIssueWithTokenData(ExistingIssueType issue, MessageTokenFieldsToUpdate fieldsToUpdate, string updatingUserId)
    {
        var parameters = new DynamicParameters();

        parameters.Add("ActionUser", updatingUserId);
        parameters.Add("IssueNbr", issue.IssueNbr);
        parameters.Add("PriorityID", fieldsToUpdate.PriorityId);
        parameters.Add("IsOpen", issue.Status == IssueStatus.Open);
        parameters.Add("SubStatusID", fieldsToUpdate.SubStatusId);
        parameters.Add("AssignedToIid", fieldsToUpdate.AssignedTo?.Iid);
        parameters.Add("NextActionedToIid", fieldsToUpdate.NextActionedTo?.Iid);
        parameters.Add("LocationIid", fieldsToUpdate.LocationIid);

        AddUserDefinedFieldsToParameters(parameters, fieldsToUpdate.UserDefinedFields);

        return parameters;
    }

    /// <summary>
    /// Packs the user-defined field pairs into a two-column DataTable of field id and value and
    /// adds it as a table-valued parameter. Rows are added by position, so the column order must
    /// match the server's table type. An empty sequence still sends an empty table, and a null
    /// sequence throws in the foreach.
    /// </summary>
    private static void AddUserDefinedFieldsToParameters(DynamicParameters parameters, IEnumerable<KeyValuePair<int, string>> userDefinedFields)
    {
        var udfsFromTokens = new DataTable();
        udfsFromTokens.Columns.Add("UDFieldsID", typeof(int));
        udfsFromTokens.Columns.Add("Value", typeof(string));
        foreach (var field in userDefinedFields)
        {
            udfsFromTokens.Rows.Add(field.Key, field.Value);
        }

        parameters.Add("UdfValuesFromIncomingTokens", udfsFromTokens.AsTableValuedParameter());

    }
}
