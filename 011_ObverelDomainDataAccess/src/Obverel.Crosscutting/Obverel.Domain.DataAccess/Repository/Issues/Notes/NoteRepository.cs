/*
 * Reads, creates, updates and deletes issue notes whose text is stored across a Notes row plus
 * ordered NotesMore rows, using SqlKata to build SQL and Dapper to run it on the connection held
 * by the base class. On writes, note text goes through the Clr_ReplaceIssueTokens stored
 * procedure, then the legacy HTML encoding, and is cut into 7000-character chunks. The first chunk
 * goes into Notes and each later chunk becomes a NotesMore row with DisplayOrder 1, 2 and so on.
 * Get does the reverse: it joins the chunks back in display order, concatenates them and decodes
 * the result. Update and Delete always clear a note's NotesMore rows before rewriting or removing
 * the parent row.
 */
using Dapper;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Contracts;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using LegacyEncoding = Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models.Notes;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Text.Json;

namespace Obverel.Domain.DataAccess.Repository.Issues.Notes
{
    /// <summary>
    /// Implements both the note repository contract and the integer-keyed existence check. All
    /// database work goes through the _connection and Compile members inherited from
    /// DapperRepository.
    /// </summary>
    public class NoteRepository : DapperRepository, INoteRepository, IExistingEntityRepository<int>
    {
        /// <summary>
        /// Hands the connection and logger to DapperRepository, which supplies the shared
        /// _connection and Compile used by every method here.
        /// </summary>
        public NoteRepository(IDbConnection connection, ILogger<NoteRepository> logger) : base(connection, logger) { }



        /// <summary>
        /// Builds one query with three CTEs. NoteTextPreQuery lists each note's text pieces,
        /// NoteTextQuery joins those pieces into a single text per note, and ContractInfo adds
        /// contract details. The main query joins these to Notes and Users, and Dapper then maps
        /// each row into a note and its contract.
        /// </summary>
        public async Task<IEnumerable<GetNoteDto>> Get(NoteFilter filter)
        {
            // Anchor rows, one per Notes row that passes the base filters, with DisplayOrder 0 and
            // IsParentRecord 1. Each StartDate and StopDate rebuilds a single datetime from
            // separate date and time columns: the day count since day 0 is added to the time, and
            // a NULL time becomes midnight.
            var singleNoteTextQuery = new Query("Notes as n")
                .Select("n.{IssueNbr, NoteID, NoteText, FirstNote}")
                .SelectRaw("0 [DisplayOrder]")
                .SelectRaw("1 [IsParentRecord]")
                .SelectRaw("DATEADD(DAY, DATEDIFF(DAY, 0, CAST([n].[StartDate] AS DATE)), CONVERT(DATETIME2, CAST(ISNULL([n].[StartTime], 0) AS TIME))) [StartDate]")
                .SelectRaw("DATEADD(DAY, DATEDIFF(DAY, 0, CAST([n].[StopDate] AS DATE)), CONVERT(DATETIME2, CAST(ISNULL([n].[StopTime], 0) AS TIME))) [StopDate]")
                .AddBaseNoteFilters(filter);

            // Because this part reads NoteTextPreQuery, which it is itself part of, the CTE is
            // recursive on SQL Server. Joining only on rows where t1.IsParentRecord is true limits
            // the recursion to one step, since the rows it adds carry IsParentRecord 0. Each
            // NotesMore chunk for a note therefore appears once, with null dates.
            var multiNoteTextQuery = new Query("NoteTextPreQuery AS t1")
                .Join("NotesMore AS t2", j => j.On("t1.NoteID", "t2.NoteID").WhereTrue("t1.IsParentRecord"), "inner join")
                .WhereRaw("t2.DisplayOrder > t1.DisplayOrder")
                .Select("t1.IssueNbr",
                        "t2.{NoteID, NoteText}",
                        "t1.FirstNote",
                        "t2.DisplayOrder")
                .SelectRaw("0 [IsParentRecord]")
                .SelectRaw("NULL AS StartDate")
                .SelectRaw("NULL AS StopDate");

            // Correlated subquery over the pieces of the outer note. Ordering by DisplayOrder puts
            // the Notes chunk (order 0) first and the NotesMore chunks after it in sequence.
            var noteTextCte = new Query("NoteTextPreQuery AS inside")
                .WhereRaw("inside.IssueNbr = outside.IssueNbr")
                .WhereRaw("inside.NoteID = outside.NoteID")
                .SelectRaw("CONCAT('', [inside].[NoteText])") //If the xml has fewer than 1 row, return NULL. Checking if the result set 
                //has rows doesn't appear to work because NoteText_CTE is a correlated subquery. We need to return at least 1
                //row so that we don't get NULL NoteText and break MapTo<NoteDto> trying to set NoteText to null.
                .OrderBy("inside.IssueNbr", "inside.NoteID", "inside.DisplayOrder");
            // Compiled to raw SQL so it can be embedded as text inside the FOR XML expression
            // below. It uses only raw WHERE clauses, so it has no bindings to carry over.
            var noteTextCtePreviewQuery = Compile(noteTextCte);


            // UNION ALL keeps every chunk row. Each anchor row and each NotesMore row stays
            // separate, which the ordering and concatenation below rely on.
            var noteTextPreQuery = singleNoteTextQuery
                .UnionAll(multiNoteTextQuery);
            // Keeps one row per note, the parent row, and turns its ordered chunks into one
            // string. FOR XML PATH('') with TYPE and .value concatenates the rows as
            // NVARCHAR(MAX). STUFF at position 1 with length 0 inserts an empty string, so the
            // text passes through unchanged.
            var noteTextQuery = new Query("NoteTextPreQuery as outside")
                .WhereTrue("outside.IsParentRecord")
                .Select("outside.{NoteID, StartDate, StopDate}")
                .SelectRaw($"STUFF(({noteTextCtePreviewQuery} FOR XML PATH(''), TYPE).value('.[1]', 'NVARCHAR(MAX)'), 1, 0, '') [NoteText]");
            // ContractInfo joins each contract to its organization and the display name of the
            // user who last modified it. It is left-joined to the notes below, so notes without a
            // contract still come back.
            var contractInfoQuery = new Query("OrganizationsContracts as oc")
                .LeftJoin("Organizations as o", "oc.OrganizationID", "o.OrganizationID")
                .LeftJoin("Users as u1", "oc.ModifiedBy", "u1.UserID")
                .Select("oc.{ContractID, OrganizationID, BeginDate, EndDate, HoursPurchased, ContractName, ModifiedBy, ShouldRequireHoursOnNotes}")
                .Select("o.OrganizationName",
                        "u1.DisplayName as ModifiedByDisplayName");
            // The column order matters for the Dapper split. Every note column comes first, and
            // ci.ContractID is the first contract column, so everything from it onward maps to
            // Contract.
            var query = new Query("NoteTextQuery as ntq")
                .With("NoteTextPreQuery", noteTextPreQuery)
                .With("NoteTextQuery", noteTextQuery)
                .With("ContractInfo", contractInfoQuery)
                .LeftJoin("Notes as n", "ntq.NoteID", "n.NoteID")
                .LeftJoin("Users as uc", "n.CreatedBy", "uc.UserID")
                .LeftJoin("Users as um", "n.ModifiedBy", "um.UserID")
                .LeftJoin("ContractInfo as ci", "n.ContractID", "ci.ContractID")
                .Select("n.{IssueNbr as IssueNumber, NoteID as Id, NotePrivate as IsPrivate, FirstNote as IsDescription, IsRichText, NoteTime}")
                .Select("n.{NoteCreatedDate as CreatedDate, CreatedBy}")
                .Select("n.{NoteModifiedDate as ModifiedDate, ModifiedBy}")
                .Select("uc.DisplayName as CreatedByDisplayName",
                        "um.DisplayName as ModifiedByDisplayName")
                .Select("ntq.{StartDate, StopDate, NoteText}")
                .Select("ci.{ContractID, OrganizationID, OrganizationName, BeginDate, EndDate, HoursPurchased, ContractName as Name, ModifiedBy, ModifiedByDisplayName, ShouldRequireHoursOnNotes}")
                .AddCompiledNoteFilters(filter)
                .Sort(filter.Sorts,
                      new Dictionary<NoteSortOptions, string>
                      {
                          { NoteSortOptions.Id, "n.NoteId" },
                          { NoteSortOptions.IssueNumber, "n.IssueNbr" },
                          { NoteSortOptions.IsDescription, "n.FirstNote" },
                          { NoteSortOptions.CreatedDate, "n.NoteCreatedDate" },
                          { NoteSortOptions.ModifiedDate, "n.NoteModifiedDate" },
                          { NoteSortOptions.CreatedBy, "n.CreatedBy" },
                          { NoteSortOptions.ModifiedBy, "n.ModifiedBy" },
                      });
            // The final SQL and its named bindings come from the filter and sort helpers, plus any
            // bindings created while building the query.
            var compiledQuery = Compile(query);

            // Keyed by note Id. This collapses several result rows for the same note into one
            // GetNoteDto instance.
            var noteDictionary = new Dictionary<int, GetNoteDto>();
            // Dapper calls the map function once per row, passing the note columns before
            // ContractID and the contract columns after it.
            return (await _connection.QueryAsync<GetNoteDto, Contract, GetNoteDto>(compiledQuery.Sql,
                                                                                   (note, contract) =>
                                                                                   {
                                                                                       // On the first row for an Id, that row's object
                                                                                       // becomes the entry. On later rows its NoteText is
                                                                                       // appended. For example, two rows for note 5 holding
                                                                                       // "ab" and "cd" give one note with "abcd".
                                                                                       if (!noteDictionary.TryGetValue(note.Id, out var noteEntry))
                                                                                       {
                                                                                           noteEntry = note;
                                                                                           // A note whose contract join found nothing arrives
                                                                                           // with a null contract here, and its Contract
                                                                                           // property is left as it was.
                                                                                           if (contract != null)
                                                                                           {
                                                                                               noteEntry.Contract = contract;
                                                                                           }
                                                                                           noteDictionary.Add(note.Id, noteEntry);
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           // Rows are appended in result order, so the combined
                                                                                           // text depends on the order in which duplicate rows
                                                                                           // are returned.
                                                                                           noteEntry.NoteText += note.NoteText;
                                                                                       }

                                                                                       // Returning the shared entry means duplicate rows
                                                                                       // yield the same reference, which Distinct then
                                                                                       // reduces to one item.
                                                                                       return noteEntry;
                                                                                   },
                                                                                   splitOn: "ContractID",
                                                                                   param: compiledQuery.NamedBindings))
                .Distinct()
                .Select(n =>
                {
                    // Reverses the legacy encoding applied by Create and Update, so callers
                    // receive plain text.
                    n.NoteText = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(n.NoteText);
                    return n;
                })
                .ToList();
        }



        /// <summary>
        /// Runs token replacement, then encoding, then chunking, then the Notes insert, and finally
        /// the NotesMore inserts. The NotesMore rows need the new NoteID, so they must come after
        /// the parent insert.
        /// </summary>
        public async Task<int> Create(Note note, string initiatingUserId)
        {
            // Token replacement runs on the raw text before encoding, so any text it inserts is
            // encoded along with the rest.
            var newNoteText = await ReplaceNoteTokens(note.NoteText, note.IssueNumber, note.CreatedBy);
            var encodedNoteText = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(newNoteText);
            // For text that splits into three chunks, chunk one goes into Notes and chunks two and
            // three become NotesMore rows with DisplayOrder 1 and 2.
            var noteChunks = encodedNoteText.SplitStringIntoSizedChunks(7000).ToList();

            //We can only save one chunk in the primary Note because that is limited to 7000 characters
            var parsedQuery = new Query("Notes")
                .AsInsert(new
                {
                    IssueNbr = note.IssueNumber,
                    NotePrivate = note.IsPrivate,
                    FirstNote = note.IsDescription,
                    note.ContractId,
                    note.IsRichText,
                    NoteCreatedDate = note.CreatedDate,
                    CreatedBy = note.CreatedBy ?? initiatingUserId ,//Pass in CreatedBy/ModifedBy as UserID, not DisplayName.
                    NoteModifiedDate = note.ModifiedDate,
                    note.ModifiedBy,
                    note.NoteTime,
                    StartDate = GetDateOnly(note.StartDate),//Need to split date and time since there are separate fields for both
                    StartTime = GetTimeOnly(note.StartDate),
                    StopDate = GetDateOnly(note.StopDate),
                    StopTime = GetTimeOnly(note.StopDate),
                    NoteText = string.Join(string.Empty, noteChunks.Take(1))
                }, true);
            // Passing true to AsInsert makes SqlKata return the new identity, which
            // ExecuteScalarAsync reads as the NoteID.
            var compiledQuery = Compile(parsedQuery);
            var insertedNoteId = await _connection.ExecuteScalarAsync<int>(compiledQuery.Sql, compiledQuery.NamedBindings);

            // Relies on the chunk list still including the first chunk, because InsertNotesMore
            // skips it.
            await InsertNotesMore(insertedNoteId, noteChunks);

            return insertedNoteId;
        }

        /// <summary>
        /// Batch insert in one round trip. OPENJSON turns the parent array into rows. MERGE with ON
        /// 1 = 0 never matches, so every source row is inserted. MERGE is used here because its
        /// OUTPUT clause can read source.LocalId, which pairs each caller-side LocalId with its new
        /// NoteID. Children are then linked through that table, and the IDs are returned ordered by
        /// LocalId, which matches input order. TRY_CONVERT with style 126 reads the ISO strings and
        /// yields NULL for null or unparseable values.
        /// </summary>
        private const string _insertManyNotesSql = @"
                DECLARE @Inserted TABLE (LocalId INT, NoteID INT);

                ;WITH Parents AS (
                    SELECT *
                    FROM OPENJSON(@jsonParents)
                    WITH (
                        LocalId INT '$.LocalId',
                        IssueNbr INT '$.IssueNbr',
                        NotePrivate BIT '$.NotePrivate',
                        FirstNote BIT '$.FirstNote',
                        ContractId INT '$.ContractId',
                        IsRichText BIT '$.IsRichText',
                        CreatedDate NVARCHAR(50) '$.CreatedDate',
                        CreatedBy VARCHAR(50) '$.CreatedBy',
                        ModifiedDate NVARCHAR(50) '$.ModifiedDate',
                        ModifiedBy VARCHAR(50) '$.ModifiedBy',
                        NoteTime FLOAT '$.NoteTime',
                        StartDate NVARCHAR(50) '$.StartDate',
                        StartTime NVARCHAR(50) '$.StartTime',
                        StopDate NVARCHAR(50) '$.StopDate',
                        StopTime NVARCHAR(50) '$.StopTime',
                        NoteText VARCHAR(7000) '$.NoteText'
                    )
                )
                MERGE INTO Notes AS target
                USING Parents AS source
                ON 1 = 0
                WHEN NOT MATCHED THEN
                    INSERT (IssueNbr, NotePrivate, FirstNote, ContractID, IsRichText, CreatedBy, ModifiedBy, NoteTime, NoteText, 
                            NoteCreatedDate, NoteModifiedDate, StartDate, StartTime, StopDate, StopTime)
                    VALUES (source.IssueNbr, source.NotePrivate, source.FirstNote, source.ContractId, source.IsRichText, source.CreatedBy, 
                            source.ModifiedBy, source.NoteTime, source.NoteText, 
                            TRY_CONVERT(DATETIME, source.CreatedDate, 126), 
                            TRY_CONVERT(DATETIME, source.ModifiedDate, 126), 
                            TRY_CONVERT(DATETIME, source.StartDate, 126), 
                            TRY_CONVERT(DATETIME, source.StartTime, 126), 
                            TRY_CONVERT(DATETIME, source.StopDate, 126), 
                            TRY_CONVERT(DATETIME, source.StopTime, 126))
                    OUTPUT source.LocalId, INSERTED.NoteID INTO @Inserted(LocalId, NoteID);

                    IF @jsonMore IS NOT NULL AND LEN(@jsonMore) > 0
                    BEGIN
                        ;WITH Children AS (
                            SELECT *
                            FROM OPENJSON(@jsonMore)
                            WITH (
                                LocalId INT '$.LocalId',
                                DisplayOrder INT '$.DisplayOrder',
                                NoteText VARCHAR(7000) '$.NoteText'
                            )
                        )
                        INSERT INTO NotesMore (NoteID, DisplayOrder, NoteText)
                        SELECT i.NoteID, c.DisplayOrder, c.NoteText
                        FROM Children c
                        INNER JOIN @Inserted i ON i.LocalId = c.LocalId;
                    END

                SELECT NoteID FROM @Inserted ORDER BY LocalId;
            ";

        /// <summary>
        /// Converts notes to JSON parent and child rows and inserts them all in one batch. The
        /// returned IDs follow the input order. A null or empty input returns an empty sequence
        /// without touching the database.
        /// </summary>
        public async Task<IEnumerable<int>> CreateMany(IEnumerable<Note> notes, string initiatingUserId, bool allowHtml = false)
        {
            if (notes is null)
            {
                return Enumerable.Empty<int>();
            }

            var parents = new List<object>();
            var children = new List<object>();
            // LocalId numbers the notes from 1 in input order. The SQL uses it to attach NotesMore
            // rows and to order the returned IDs.
            int localId = 0;

            foreach (var note in notes)
            {
                localId++;

                // Token replacement still runs once per note, as a separate stored procedure call,
                // before the batch insert.
                var newNoteText = await ReplaceNoteTokens(note.NoteText, note.IssueNumber, note.CreatedBy);
                // When allowHtml is true the text is chunked without the legacy encoding, so it is
                // stored exactly as it was after token replacement.
                List<string> noteChunks = allowHtml
                    ? newNoteText!.SplitStringIntoSizedChunks(7000).ToList()
                    : LegacyEncoding.StringAsDoubledApostropheHtml.Encode(newNoteText!).SplitStringIntoSizedChunks(7000).ToList();

                // Property names must match the OPENJSON paths in _insertManyNotesSql. Dates are
                // sent as strings in the format that style 126 parses.
                parents.Add(new
                {
                    LocalId = localId,
                    IssueNbr = note.IssueNumber,
                    NotePrivate = note.IsPrivate,
                    FirstNote = note.IsDescription,
                    ContractId = note.ContractId,
                    IsRichText = note.IsRichText,
                    CreatedDate = FormatDateTimeString(note.CreatedDate),
                    CreatedBy = note.CreatedBy ?? initiatingUserId,
                    ModifiedDate = FormatDateTimeString(note.ModifiedDate),
                    ModifiedBy = note.ModifiedBy,
                    NoteTime = note.NoteTime,
                    StartDate = FormatDateTimeString(GetDateOnly(note.StartDate)),
                    StartTime = FormatDateTimeString(GetTimeOnly(note.StartDate)),
                    StopDate = FormatDateTimeString(GetDateOnly(note.StopDate)),
                    StopTime = FormatDateTimeString(GetTimeOnly(note.StopDate)),
                    NoteText = string.Join(string.Empty, noteChunks.Take(1))
                });

                // NotesMore order restarts at 1 for each note, just as InsertNotesMore does it.
                int moreOrder = 1;
                foreach (var chunk in noteChunks.Skip(1))
                {
                    children.Add(new
                    {
                        LocalId = localId,
                        DisplayOrder = moreOrder++,
                        NoteText = chunk
                    });
                }
            }

            // Reached when the sequence was non-null but empty. This avoids sending an empty
            // batch.
            if (parents.Count == 0)
            {
                return Enumerable.Empty<int>();
            }

            var parentsJson = JsonSerializer.Serialize(parents);
            // A null here makes the SQL skip the NotesMore block entirely.
            var childrenJson = children.Count > 0 ? JsonSerializer.Serialize(children) : null;

            return (await _connection.QueryAsync<int>(
                _insertManyNotesSql,
                new { jsonParents = parentsJson, jsonMore = childrenJson })).ToList();
        }

        /// <summary>
        /// Produces ISO 8601 text with milliseconds in the invariant culture, for example
        /// 14:30:05.250 as the time part, which TRY_CONVERT style 126 reads back. A null input
        /// gives null.
        /// </summary>
        private static string? FormatDateTimeString(DateTime? value)
            => value?.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Sends the text to the Clr_ReplaceIssueTokens stored procedure together with the issue
        /// number and user id. It returns the procedure's output text rather than the input.
        /// </summary>
        private async Task<string?> ReplaceNoteTokens(string? noteText, int issueNbr, string initiatingUserId)
        {
            var param = new DynamicParameters();
            param.Add(name: "NoteText",
                      value: noteText,
                      dbType: null,
                      direction: ParameterDirection.Input,
                      size: null,
                      precision: null,
                      scale: null);
            param.Add(name: "IssueNbr",
                      value: issueNbr,
                      dbType: null,
                      direction: ParameterDirection.Input,
                      size: null,
                      precision: null,
                      scale: null);
            param.Add(name: "UserId",
                      value: initiatingUserId,
                      dbType: DbType.String,
                      direction: ParameterDirection.Input,
                      size: 50,
                      precision: null,
                      scale: null);
            // Size -1 declares an unbounded output string, so long note text is not cut off when
            // read back.
            param.Add(name: "NewNoteText",
                      value: null,
                      dbType: DbType.String,
                      direction: ParameterDirection.Output,
                      size: -1,
                      precision: null,
                      scale: null);
            await _connection.ExecuteAsync(sql: "Clr_ReplaceIssueTokens",
                                           param: param,
                                           transaction: null,
                                           commandTimeout: null,
                                           commandType: CommandType.StoredProcedure);

            // Read only after ExecuteAsync has completed, because output parameters are filled in
            // when the command finishes.
            return param.Get<string>("NewNoteText");
        }

        /// <summary>
        /// Overwrites the Notes row with the first chunk, then replaces every NotesMore row. This
        /// way a shorter new text leaves no old chunks behind. ContractID is not among the updated
        /// columns, so it keeps its stored value.
        /// </summary>
        public async Task Update(UpdateNoteDto note)
        {
            // Always encodes, unlike CreateMany with allowHtml, and does not run token
            // replacement.
            var noteChunks = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(note.NoteText).SplitStringIntoSizedChunks(7000).ToList();

            //We can only save one chunk in the primary Note because that is limited to 7000 characters
            var parsedQuery = new Query("Notes")
                .AsUpdate(new
                {
                    IssueNbr = note.IssueNumber,
                    NotePrivate = note.IsPrivate,
                    FirstNote = note.IsDescription,
                    note.IsRichText,
                    NoteCreatedDate = note.CreatedDate,
                    note.CreatedBy,
                    NoteModifiedDate = note.ModifiedDate,
                    note.ModifiedBy,
                    note.NoteTime,
                    StartDate = GetDateOnly(note.StartDate),//Need to split date and time since there are separate fields for both
                    StartTime = GetTimeOnly(note.StartDate),
                    StopDate = GetDateOnly(note.StopDate),
                    StopTime = GetTimeOnly(note.StopDate),
                    NoteText = string.Join(string.Empty, noteChunks.Take(1))
                })
                .Where("NoteId", note.Id);
            var compiledQuery = Compile(parsedQuery);
            await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);

            // Deleting before inserting is required. Otherwise the new DisplayOrder 1, 2 and so on
            // would sit alongside the old rows for the same note.
            await DeleteNotesMoreNotes(note.Id);
            await InsertNotesMore(note.Id, noteChunks);
        }

        /// <summary>
        /// The delete SQL is compiled first but only run after the child rows are gone.
        /// </summary>
        public async Task Delete(int id)
        {
            var parsedQuery = new Query("Notes")
                .AsDelete()
                .Where("NoteId", id);
            var compiledDeleteQuery = Compile(parsedQuery);

            //Notes_More has a foreign key relationship to Notes
            //Otherwise, the database will throw an exception
            await DeleteNotesMoreNotes(id);

            await _connection.ExecuteAsync(compiledDeleteQuery.Sql, compiledDeleteQuery.NamedBindings);
        }

        /// <summary>
        /// Counts Notes rows with the given id. Any count above zero means the note exists, and a
        /// missing id gives false.
        /// </summary>
        public async Task<bool> DoesExist(int id)
        {
            var parsedQuery = new Query("Notes")
                .Where("NoteId", id)
                .AsCount();
            var compiledDeleteQuery = Compile(parsedQuery);
            var notes = await _connection.ExecuteScalarAsync<int>(compiledDeleteQuery.Sql, compiledDeleteQuery.NamedBindings);
            return notes > 0;
        }

        /// <summary>
        /// Removes all chunks of one note. It does nothing if the note has none.
        /// </summary>
        private async Task DeleteNotesMoreNotes(int noteId)
        {
            var parsedQuery = new Query("NotesMore")
                .AsDelete()
                .Where("NoteId", noteId);
            var compiledQuery = Compile(parsedQuery);
            await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
        }

        /// <summary>
        /// Inserts one row per chunk after the first, with one command per chunk. With one chunk or
        /// none, no rows are added.
        /// </summary>
        private async Task InsertNotesMore(int insertedNoteId, IEnumerable<string> noteChunks)
        {
            // Notes_More rows must have a display order that is greater than 0 because 0 is inserted into Notes
            // if we try to insert a value here that is <= 0, the database will throw an exception

            int displayOrder = 1;
            foreach (var noteChunk in noteChunks.Skip(1))
            {
                // Passing false to AsInsert means no identity is requested, because NotesMore rows
                // are addressed by NoteId and DisplayOrder.
                var notesMoreParsedQuery = new Query("NotesMore")
                    .AsInsert(new
                    {
                        NoteId = insertedNoteId,
                        DisplayOrder = displayOrder++,
                        NoteText = noteChunk
                    }, false);
                var notesMoreCompiledQuery = Compile(notesMoreParsedQuery);

                await _connection.ExecuteAsync(notesMoreCompiledQuery.Sql, notesMoreCompiledQuery.NamedBindings);
            }
        }

        /// <summary>
        /// Keeps the calendar day and drops the time, giving midnight of that day. Null stays null.
        /// </summary>
        private static DateTime? GetDateOnly(DateTime? date) => date is null 
            ? date 
            : new DateTime(date?.Year ?? 1900, date?.Month ?? 1, date?.Day ?? 1);
        /// <summary>
        /// Keeps only the time of day, placed on 1900-01-01. Null stays null. Get reverses this by
        /// adding the day count from StartDate or StopDate to this time.
        /// </summary>
        private static DateTime? GetTimeOnly(DateTime? date) => date is null 
            ? date 
            : new DateTime(1900, 1, 1, date?.Hour ?? 0, date?.Minute ?? 0, date?.Second ?? 0, date?.Millisecond ?? 0);
    }
}
