/*
 * Reads and writes quick notes in SQL, building queries with SqlKata and running them with Dapper
 * on the injected connection. Search is the single read path: it resolves the caller's numeric
 * user number, builds a base query with share CTEs and owner and modifier name joins, adds filters
 * and paging, and maps the paged rows back into plain notes. Create and Update each write one row,
 * then read it back through GetById, which is a Search narrowed to one Id. Returned notes
 * therefore carry the same joined names and IsShared flag as search results. Delete runs one raw
 * batch that removes the note and its share rows and records the caller against the deleted keys.
 */
using SqlKata;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.QuickNote;
using static Dapper.SqlMapper;

namespace Obverel.Domain.DataAccess.Repository.QuickNote
{
    public class QuickNoteRepository : DapperRepository, IQuickNoteRepository
    {
        /// <summary>
        /// Supplies the timestamps written to ModifiedDate and CreatedDate on insert and update.
        /// </summary>
        private readonly IDateInteractor _dateInteractor;
        /// <summary>
        /// Used by Search to turn the caller's string id into the numeric user number that keys
        /// direct user shares.
        /// </summary>
        private readonly IUserRepository _userRepository;

        public QuickNoteRepository(IDbConnection connection, IDateInteractor dateInteractor, IUserRepository userRepository, ILogger<QuickNoteRepository> logger)
            : base(connection, logger)
        {
            _dateInteractor = dateInteractor;
            _userRepository = userRepository;
        }

        public async Task<Paged<QuickNoteExisting>> Search(QuickNoteFilter filter, string initiatingUserId)
        {
            // The user number is used only to match QuickNoteUserShares.ShareWithIid; group shares
            // and the owner are matched on the string id.
            var userNumber = await _userRepository.GetUserNumber(initiatingUserId);
            var queryDefinition = GetBaseQuery(filter, userNumber, initiatingUserId);

            // AddFilters must run against the query from GetBaseQuery because its shared-with-me
            // expressions refer to the QSWMU and QSWMG joins, which GetBaseQuery adds only when
            // IsSharedWithMe or IsMineOrSharedWithMe is set.
            AddFilters(filter, queryDefinition, initiatingUserId);

            queryDefinition = queryDefinition.AddPaging(filter);

            var compiledQuery = Compile(queryDefinition);

            // Rows are read as PagedQuickNoteExisting so the total count lands in TotalItems, and
            // each row passes through DecodeAndValidateQuickNote before it becomes an item.
            var paged = await _connection.QueryPagedResourceAsync<PagedQuickNoteExisting, QuickNoteExisting>(compiledQuery, DecodeAndValidateQuickNote);
            return new Paged<QuickNoteExisting>(paged.TotalItems, paged.Items);
        }

        public async Task<QuickNoteExisting> Create(QuickNoteCreate quickNote, string initiatingUserId)
        {
            // Type is stored as its enum name, and returnId true makes the compiled insert return
            // the new identity, which is read back below as an int scalar.
            var queryDefinition = new Query("QuickNotes").AsInsert(new
            {
                quickNote.Name,
                quickNote.Snippet,
                Type = quickNote.Type.ToString(),
                OwnerId = initiatingUserId,
                ModifiedBy = initiatingUserId,
                ModifiedDate = _dateInteractor.GetNow(),
                CreatedDate = _dateInteractor.GetNow()
            }, returnId: true);
            var (sql, args) = Compile(queryDefinition);

            var newQuickNoteId = await _connection.ExecuteScalarAsync<int>(sql, args);

            // Reading back through GetById fills OwnerName, ModifiedByName and IsShared, which the
            // insert itself does not produce.
            return await GetById(newQuickNoteId, initiatingUserId);
        }

        public async Task<QuickNoteExisting> Update(QuickNoteUpdate quickNote, string initiatingUserId)
        {
            // Only Name, Snippet and the modification fields change; Type, OwnerId and CreatedDate
            // keep their stored values.
            var queryDefinition = new Query("QuickNotes")
                .Where("Id", quickNote.Id)
                .AsUpdate(new
                {
                    quickNote.Name,
                    quickNote.Snippet,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = _dateInteractor.GetNow()
                });
            var (sql, args) = Compile(queryDefinition);

            await _connection.ExecuteAsync(sql, args);

            return await GetById(quickNote.Id, initiatingUserId);
        }

        public async Task<QuickNoteExisting?> GetById(int id, string initiatingUserId)
        {
            var filter = new QuickNoteFilter { Id = id };
            var search = await Search(filter, initiatingUserId);
            // SingleOrDefault gives null when no note matches and throws if more than one row
            // comes back; the UNION in QSW and the DISTINCT in the base query help keep one row
            // per note id.
            return search.Items.SingleOrDefault();
        }

        public async Task Delete(int id, string initiatingUserId)
        {
            // Each DELETE captures its removed Ids into a table variable through OUTPUT, and each
            // captured set is then passed with the caller's id to
            // spAdminAuditHistory_SetInitiatingUserIdForDeletes, so all three deletes must come
            // before the EXECUTE calls.
            const string loggingSetup = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DECLARE @userShareKeysDeleted ctAdminAuditHistory_RowKeys;
                DECLARE @groupShareKeysDeleted ctAdminAuditHistory_RowKeys;

                DELETE FROM [QuickNotes]
                OUTPUT 'QuickNotes' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @rowKeysDeleted
                WHERE [QuickNotes].[Id] = @id;

                DELETE FROM [QuickNoteUserShares]
                OUTPUT 'QuickNoteUserShares' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @userShareKeysDeleted
                WHERE [QuickNoteUserShares].[QuickNoteId] = @id;

                DELETE FROM [QuickNoteGroupShares]
                OUTPUT 'QuickNoteGroupShares' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @groupShareKeysDeleted
                WHERE [QuickNoteGroupShares].[QuickNoteId] = @id;

                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @userShareKeysDeleted
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @groupShareKeysDeleted";

            await _connection.ExecuteAsync(loggingSetup, new { id, initiatingUserId });
        }

        /// <summary>
        /// Row type for the paged query: the note columns plus the TotalItems that IPagedSql
        /// requires.
        /// </summary>
        private class PagedQuickNoteExisting : QuickNoteExisting, IPagedSql
        {
            public int TotalItems { get; set; }
        }

        /// <summary>
        /// Copies a paged row into a plain QuickNoteExisting, dropping TotalItems; a row whose Id
        /// is below 1 becomes null instead of an item.
        /// </summary>
        private static QuickNoteExisting? DecodeAndValidateQuickNote(PagedQuickNoteExisting quickNoteFoundByPagedQuery)
        {
            return quickNoteFoundByPagedQuery.Id < 1 ? default : new QuickNoteExisting
            {
                Id = quickNoteFoundByPagedQuery.Id,
                Name = quickNoteFoundByPagedQuery.Name,
                Snippet = quickNoteFoundByPagedQuery.Snippet,
                Type = quickNoteFoundByPagedQuery.Type,
                OwnerId = quickNoteFoundByPagedQuery.OwnerId,
                OwnerName = quickNoteFoundByPagedQuery.OwnerName,
                ModifiedBy = quickNoteFoundByPagedQuery.ModifiedBy,
                ModifiedByName = quickNoteFoundByPagedQuery.ModifiedByName,
                ModifiedDate = quickNoteFoundByPagedQuery.ModifiedDate,
                CreatedDate = quickNoteFoundByPagedQuery.CreatedDate,
                IsShared = quickNoteFoundByPagedQuery.IsShared
            };
        }

        private static void AddFilters(QuickNoteFilter filter, Query queryDefinition, string initiatingUserId)
        {
            // The IsShared filter means shared with anyone (from QSW) and applies only when
            // neither shared-with-me flag is set, the same condition under which GetBaseQuery
            // leaves out QSWMU and QSWMG. For example, with IsSharedWithMe = true and a note
            // shared only through a group, ISNULL(QSWMU.QuickNoteId, 0) is 0 but QSWMG.QuickNoteId
            // is non-zero, so the IIF yields 1 and the note matches.
            queryDefinition
                .DefaultIntFilter(filter.Id, "QN.Id")
                .DefaultStringFilter(filter.Name, "QN.Name")
                .DefaultStringFilter(filter.Type, "QN.Type")
                .DefaultStringFilter(filter.Snippet, "QN.Snippet")
                .DefaultStringFilter(filter.OwnerId, "QN.OwnerId")
                .DefaultStringFilter(filter.OwnerName, "OU.DisplayName")
                .DefaultStringFilter(filter.ModifiedBy, "QN.ModifiedBy")
                .DefaultStringFilter(filter.ModifiedByName, "MU.DisplayName")
                .DefaultDateFilter(filter.ModifiedDate, "QN.ModifiedDate")
                .DefaultDateFilter(filter.CreatedDate, "QN.CreatedDate")
                .When(
                    filter.IsSharedWithMe == null && filter.IsMineOrSharedWithMe == null,
                    q => q.DefaultBooleanFilterRaw(filter.IsShared, "IIF(QSW.QuickNoteId IS NULL, 0, 1) = ?"))
                .DefaultBooleanFilterRaw(
                    filter.IsSharedWithMe,
                    "IIF( (ISNULL(QSWMU.QuickNoteId, 0) <> 0) OR (ISNULL(QSWMG.QuickNoteId, 0) <> 0), 1, 0) = ?")
                .BooleanFilterRawOrColumnMatchesString(
                    filter.IsMineOrSharedWithMe,
                    "IIF( (ISNULL(QSWMU.QuickNoteId, 0) <> 0) OR (ISNULL(QSWMG.QuickNoteId, 0) <> 0), 1, 0) = ?",
                    "QN.OwnerId",
                    initiatingUserId
                );
        }

        /// <summary>
        /// Shares made directly to the caller, matched on the numeric user number rather than on
        /// the string id.
        /// </summary>
        private static Query GetSharedWithMeUserCte(int initiatingUserIid)
        {
            return new Query("QuickNoteUserShares")
                .Where("ShareWithIid", initiatingUserIid);
        }

        /// <summary>
        /// A group share reaches the caller through membership. ShareWithIid is matched to a Users
        /// row by UserNbr, and that row's UserId is matched to GroupsMembers.GroupId. Only
        /// memberships whose UserId is the caller remain.
        /// </summary>
        private static Query GetSharedWithMeGroupCte(string initiatingUserId)
        {
            // Grouping by QuickNoteId leaves one row per note, so joining this CTE does not
            // duplicate a note when several of the caller's groups share it.
            return new Query("QuickNoteGroupShares")
                .Join(
                    "Users AS GSU",
                    "QuickNoteGroupShares.ShareWithIid",
                    "GSU.UserNbr",
                    "=",
                    "inner join"
                )
                .LeftJoin("GroupsMembers AS GM", "GSU.UserId", "GM.GroupId", "=")
                .Select("QuickNoteGroupShares.QuickNoteId")
                .Where("GM.UserId", initiatingUserId)
                .GroupBy("QuickNoteGroupShares.QuickNoteId");
        }

        private static Query GetBaseQuery(QuickNoteFilter filter, int initiatingUserIid, string initiatingUserId)
        {
            // This flag must use the same condition as the When in AddFilters that decides whether
            // the IsShared filter applies.
            var isSharedWithMe = filter.IsSharedWithMe != null || filter.IsMineOrSharedWithMe != null;
            // QSW unions note ids from both share tables, with UNION dropping duplicates, so the
            // left join finds at most one match per note and IsShared is 1 exactly when the note
            // appears in either share table. The owner and modifier names come from left joins, so
            // a note whose user row is missing is still returned with a null name.
            return new Query("QuickNotes AS QN")
                .With("QSW", new Query("QuickNoteUserShares")
                    .Select("QuickNoteId")
                    .Union(new Query("QuickNoteGroupShares")
                        .Select("QuickNoteId")))
                .LeftJoin("QSW", "QN.Id", "QSW.QuickNoteId", "=")
                .Distinct()
                .When(
                    isSharedWithMe,
                    q => q
                        .With("QSWMU",
                            GetSharedWithMeUserCte(initiatingUserIid))
                        .LeftJoin("QSWMU", "QN.Id", "QSWMU.QuickNoteId", "=")
                        .With("QSWMG",
                            GetSharedWithMeGroupCte(initiatingUserId))
                        .LeftJoin("QSWMG", "QN.Id", "QSWMG.QuickNoteId", "=")
                )
                .Select(
                    "QN.Id",
                    "QN.Name",
                    "QN.Snippet",
                    "QN.OwnerId",
                    "OU.DisplayName AS OwnerName",
                    "QN.ModifiedBy",
                    "MU.DisplayName AS ModifiedByName",
                    "QN.ModifiedDate",
                    "QN.CreatedDate",
                    "QN.Type")
                .SelectRaw("IsShared = IIF(QSW.QuickNoteId IS NULL, 0, 1)")
                .LeftJoin("Users AS OU", "QN.OwnerId", "OU.UserID", "=")
                .LeftJoin("Users AS MU", "QN.ModifiedBy", "MU.UserID", "=");
        }
    }
}
