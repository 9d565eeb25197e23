/*
 * Reads, creates and deletes the shares that link a quick note to users or groups, building
 * SqlKata queries, compiling them and running them through Dapper on the injected connection. The
 * search methods build their query, add paging last, compile it and hand it to
 * QueryPagedResourceAsync together with a decode method that turns each row into a result or null.
 * The private paged subclasses carry the TotalItems column that feeds the Paged result. Create
 * picks the user or group share table, inserts, then re-reads the new row through
 * GetByIdAndShareType, which itself goes through Search. Deletes run raw SQL that also passes the
 * deleted keys and the initiating user to an audit-history procedure.
 */
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.QueryBuilder.User;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using Dapper;

namespace Obverel.Domain.DataAccess.Repository.QuickNote;

public class QuickNoteShareRepository : DapperRepository, IQuickNoteShareRepository
{
    /// <summary>
    /// Supplies the SharedDate value that Create writes on insert.
    /// </summary>
    private readonly IDateInteractor _dateInteractor;

    public QuickNoteShareRepository(IDbConnection connection, IDateInteractor dateInteractor, ILogger<QuickNoteShareRepository> logger) : base(connection, logger)
    {
        _dateInteractor = dateInteractor;
    }

    public async Task<Paged<QuickNoteShareExisting>> Search(QuickNoteShareFilter filter)
    {
        // Filters are applied to the base share query first and paging is added afterwards, so the
        // page is cut from the already filtered set.
        var queryDefinition = QuickNoteQueryBuilder.AddFilters(QuickNoteQueryBuilder.GetQuickNoteShareQuery(), filter)
            .AddPaging(filter);
        var query = Compile(queryDefinition);
        // Each row goes through DecodeAndValidateQuickNoteShare, which maps rows with an Id below
        // 1 to null; the count comes from TotalItems on the paged subclass.
        var dbResult = await _connection.QueryPagedResourceAsync<PagedQuickNoteShareExisting, QuickNoteShareExisting>(query, DecodeAndValidateQuickNoteShare);
        return new Paged<QuickNoteShareExisting>(dbResult.TotalItems, dbResult.Items);
    }

    public async Task<Paged<QuickNoteShareWithUser>> SearchUsers(QuickNoteShareWithUserFilter filter,
        string initiatingUserId)
    {
        // Delegates with Permission.None; the overload below only adds the permission join when
        // the value is greater than zero.
        return await SearchUsers(filter, Permission.None, initiatingUserId);
    }

    public async Task<Paged<QuickNoteShareWithUser>> SearchUsers(QuickNoteShareWithUserFilter filter,
        Permission hasAnyPermissions,
        string initiatingUserId)
    {
        // Looks up the note's owner so VisibleUsers can leave the owner out of the candidates to
        // share with.
        var getOwningUserIdQuery = new Query()
           .From("QuickNotes")
           .Select("QuickNotes.OwnerId")
           .DefaultIntFilter(filter.QuickNoteId, "QuickNotes.Id");
        var getOwningUserIdResult = Compile(getOwningUserIdQuery);
        var owningUserId = await _connection.ExecuteScalarAsync(getOwningUserIdResult.Sql, getOwningUserIdResult.NamedBindings);

        // Chain of CTEs: users granted CanUseQuickNotes, existing user shares of this note keyed
        // by user number, and users the initiating user can view. VisibleUsers is the first and
        // third joined, minus the owner. DisplayableUsers takes active, non-system persistent
        // users and keeps one if it is visible or already shared, so an existing share still shows
        // after the user stops being visible. For example, a visible user with no share has a null
        // ShareWithIid and gets IsShared 0, while a shared user gets 1.
        Query queryDefinition = new Query()
            .With("UsersWithPermission", new Query()
                .FromRaw("[dbo].[clr_GetUserIDsWithPermissionsForUsersGrantedSpecificPermissions]('CanUseQuickNotes') [cguiwpfugsp]")
                .Select("cguiwpfugsp.UserID AS PermittedUserId")
            )
            .With("AlreadySharedWithUsers", new Query()
                .From("QuickNoteUserShares")
                .Select("ShareWithIid", "QuickNoteUserShares.Id AS ShareId")
                .DefaultIntFilter(filter.QuickNoteId, "QuickNoteUserShares.quickNoteId"))
            .With("UsersUserCanView", new Query()
                .FromRaw("fnUsersUserCanView(?) [uucv]", initiatingUserId)
                .Select("uucv.UserID AS ViewableUserId"))
            .With("VisibleUsers", new Query("UsersWithPermission")
                .Select("UsersWithPermission.PermittedUserId As VisibleUserId")
                .Join("UsersUserCanView", join => join.WhereColumns("UsersWithPermission.PermittedUserId", "=", "UsersUserCanView.ViewableUserId"))
                .Where("UsersWithPermission.PermittedUserId", "<>", owningUserId)
            )
            .With("DisplayableUsers", UserQueryBuilder.GetBaseQueryWithoutSelect(RecordType.Persistent)
                .Select("U.UserID AS UserId", "U.UserNbr AS UserIid", "U.DisplayName AS UserDisplayName", "AlreadySharedWithUsers.ShareId", "AlreadySharedWithUsers.ShareWithIid", "QuickNotes.Id AS QuickNoteId")
                .Join("VisibleUsers", join => join.WhereColumns("U.UserId", "=", "VisibleUsers.VisibleUserId"), "left join")
                .Join("AlreadySharedWithUsers", join => join.WhereColumns("U.UserNbr", "=", "AlreadySharedWithUsers.ShareWithIid"), "left join")
                .Join("QuickNotes", join => join.DefaultIntFilter(filter.QuickNoteId, "QuickNotes.Id"), "left join")
                .AddBaseUserFilters<QuickNoteShareWithUserSortOptions>(filter)
                .Where(q => q.Where("SystemUser", "").OrWhereNull("SystemUser"))
                .Where("U.Inactive", 0)
                .Where(q => q.WhereNotNull("VisibleUserId").OrWhereNotNull("ShareWithIid"))
                .AddShareFilters(filter)
                .AddShareUserFilters(filter, "U") 
            )
            .With("DisplayableUsersWithIsShared", new Query("DisplayableUsers")
                .Select("DisplayableUsers.*")
                .SelectRaw("IIF([DisplayableUsers].[ShareWithIid] IS NULL, 0, 1) AS [IsShared]")
            )
            .Select("DisplayableUsersWithIsShared.*")
            .From("DisplayableUsersWithIsShared")
            .DefaultIntFilterOrNull(filter.ShareId, "DisplayableUsersWithIsShared.ShareId")
            .DefaultBooleanFilter(filter.IsShared, "IsShared");

        // The permission join targets DisplayableUsersWithIsShared.UserId, so it has to come after
        // the CTE chain and before paging.
        if (hasAnyPermissions > 0)
        {
            AddPermissionFilters(hasAnyPermissions, queryDefinition);
        }

        // Add Paging at the end of all modifiers
        queryDefinition = queryDefinition.AddPaging(filter);

        var query = Compile(queryDefinition);
        // Rows whose UserId is null or blank are mapped to null by
        // DecodeAndValidateQuickNoteUserSearch.
        var dbResult = await _connection.QueryPagedResourceAsync<PagedQuickNoteShareWithUser, QuickNoteShareWithUser>(query, DecodeAndValidateQuickNoteUserSearch);
        return new Paged<QuickNoteShareWithUser>(dbResult.TotalItems, dbResult.Items);
    }

    /// <summary>
    /// Same shape as SearchUsers but for groups: there is no permission CTE and no owner exclusion,
    /// and paging is chained inline at the end. Viewable groups come from fnUsersUserCanView
    /// matched on G.UserId, and a group is kept if it is viewable or already shared with the note.
    /// </summary>
    public async Task<Paged<QuickNoteShareWithGroup>> SearchGroups(QuickNoteShareWithGroupFilter filter, string initiatingUserId)
    {
        Query queryDefinition = new Query()
            .With("AlreadySharedWithGroups", new Query()
                .From("QuickNoteGroupShares")
                .Select("ShareWithIid", "QuickNoteGroupShares.Id AS ShareId")
                .DefaultIntFilter(filter.QuickNoteId, "QuickNoteGroupShares.quickNoteId")
            )
            .With("GroupsUserCanView", new Query()
                .FromRaw("fnUsersUserCanView(?) [gucv]", initiatingUserId)
                .Select("gucv.UserID AS ViewableGroupId")
            )
            .With("DisplayableGroups", GroupQueryBuilder.GetBaseQueryWithoutSelect()
                .Select("G.UserID AS GroupId", "G.UserNbr AS GroupIid", "G.DisplayName AS GroupDisplayName", "AlreadySharedWithGroups.ShareId", "AlreadySharedWithGroups.ShareWithIid", "QuickNotes.Id AS QuickNoteId")
                .Join("GroupsUserCanView", join => join.WhereColumns("G.UserId", "=", "GroupsUserCanView.ViewableGroupId"), "left join")
                .Join("AlreadySharedWithGroups", join => join.WhereColumns("G.UserNbr", "=", "AlreadySharedWithGroups.ShareWithIid"), "left join")
                .Join("QuickNotes", join => join.DefaultIntFilter(filter.QuickNoteId, "QuickNotes.Id"), "left join")
                .AddBaseGroupFilters<QuickNoteShareWithGroupSortOptions>(filter)
                .Where(q => q.Where("g.SystemUser", "").OrWhereNull("g.SystemUser"))
                .Where("Inactive", 0)
                .Where(q => q.WhereNotNull("ViewableGroupId").OrWhereNotNull("ShareWithIid"))
                .AddShareGroupFilters(filter, "g")
            )
            .With("DisplayableGroupsWithIsShared", new Query("DisplayableGroups")
                .Select("DisplayableGroups.*")
                .SelectRaw("IIF([DisplayableGroups].[ShareWithIid] IS NULL, 0, 1) AS [IsShared]")
            )
            .Select("DisplayableGroupsWithIsShared.*")
            .From("DisplayableGroupsWithIsShared")
            .DefaultIntFilterOrNull(filter.ShareId, "DisplayableGroupsWithIsShared.ShareId")
            .DefaultBooleanFilter(filter.IsShared, "IsShared")
            .AddPaging(filter);

        var query = Compile(queryDefinition);
        var dbResult = await _connection.QueryPagedResourceAsync<PagedQuickNoteShareWithGroup, QuickNoteShareWithGroup>(query, DecodeAndValidateQuickNoteGroupSearch);
        return new Paged<QuickNoteShareWithGroup>(dbResult.TotalItems, dbResult.Items);
    }

    public async Task<QuickNoteShareExisting> Create(QuickNoteShareCreate quickNoteShare, string initiatingUserId)
    {
        var tableName = string.Empty;
        // User and group shares live in separate tables; any other entity type throws before any
        // SQL is built.
        switch (quickNoteShare.EntityType)
        {
            case QuickNoteShareEntityType.User:
                tableName = "QuickNoteUserShares";
                break;
            case QuickNoteShareEntityType.Group:
                tableName = "QuickNoteGroupShares";
                break;
            default:
                throw new ArgumentException("Invalid Quick Note Share Entity type");
        }

        (string createQuery, IDictionary<string, object> queryParams) = Compile(new Query(tableName)
            .AsInsert(new
            {
                QuickNoteId = quickNoteShare.QuickNoteId,
                ShareWithIid = quickNoteShare.ShareWithIid,
                SharedBy = initiatingUserId,
                SharedDate = _dateInteractor.GetNow()
            }));
        // The scalar returned by the compiled insert is taken as the new share Id, and the row is
        // then read back so the caller gets the fields Search returns, such as QuickNoteName and
        // SharedByName, not just the input.
        var newId = await _connection.ExecuteScalarAsync<int>(createQuery, queryParams);
        return await GetByIdAndShareType(newId, quickNoteShare.EntityType);
    }

    public async Task<QuickNoteShareExisting> GetByIdAndShareType(int id, QuickNoteShareEntityType shareEntityType)
    {
        // EntityType is set together with Id because user and group shares are kept in separate
        // tables, each with its own Id column.
        var result = await Search(new QuickNoteShareFilter
        {
            Id = id,
            EntityType = (int)shareEntityType
        });
        // Returns null when no row matches; SingleOrDefault throws if more than one row comes
        // back.
        return result.Items.SingleOrDefault();
    }

    /// <summary>
    /// The id argument is matched against the Id column of the share table chosen by entityType.
    /// </summary>
    public async Task DeleteByIidAndEntityType(int id, QuickNoteShareEntityType entityType, string initiatingUserId)
    {
        string sql;
        switch (entityType)
        {
            case QuickNoteShareEntityType.User:
                // OUTPUT collects the key of each deleted row into the table variable, and the
                // procedure then receives those keys with the initiating user; if no row matches,
                // the table variable is passed empty.
                sql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [QuickNoteUserShares]
                OUTPUT 'QuickNoteUserShares' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @rowKeysDeleted
                WHERE [QuickNoteUserShares].[Id] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";
                break;
            case QuickNoteShareEntityType.Group:
                sql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [QuickNoteGroupShares]
                OUTPUT 'QuickNoteGroupShares' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @rowKeysDeleted
                WHERE [QuickNoteGroupShares].[Id] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";
                break;
            default:
                // Throws before any command runs, so nothing is deleted for an unknown type.
                throw new ArgumentException("Invalid Quick Note Share Entity type");
        }

        // The anonymous object binds @id and @initiatingUserId in whichever script was chosen.
        await _connection.ExecuteAsync(sql, new { id, initiatingUserId });
    }

    private static QuickNoteShareExisting? DecodeAndValidateQuickNoteShare(
        PagedQuickNoteShareExisting quickNoteShareFoundByPagedQuery)
    {
        // An Id below 1, such as a default 0 on a row with no share, means there is no real share,
        // so the row decodes to null.
        if (quickNoteShareFoundByPagedQuery.Id < 1)
        {
            return null;
        }

        // Copies only the share fields into a plain QuickNoteShareExisting, leaving the TotalItems
        // column of the paged subclass behind.
        var result = new QuickNoteShareExisting
        {
            Id = quickNoteShareFoundByPagedQuery.Id,
            QuickNoteId = quickNoteShareFoundByPagedQuery.QuickNoteId,
            QuickNoteName = quickNoteShareFoundByPagedQuery.QuickNoteName,
            ShareWithIid = quickNoteShareFoundByPagedQuery.ShareWithIid,
            ShareWithName = quickNoteShareFoundByPagedQuery.ShareWithName,
            SharedBy = quickNoteShareFoundByPagedQuery.SharedBy,
            SharedByName = quickNoteShareFoundByPagedQuery.SharedByName,
            SharedDate = quickNoteShareFoundByPagedQuery.SharedDate,
            EntityType = quickNoteShareFoundByPagedQuery.EntityType
        };
        return result;
    }

    private static QuickNoteShareWithUser? DecodeAndValidateQuickNoteUserSearch(QuickNoteShareWithUser? fromResult)
    {
        // A null row or a blank UserId yields null; otherwise the fields are copied into a plain
        // QuickNoteShareWithUser.
        if (string.IsNullOrWhiteSpace(fromResult?.UserId))
        {
            return null;
        }

        var result =  new QuickNoteShareWithUser
        {
            UserId = fromResult.UserId,
            UserIid = fromResult.UserIid,
            UserDisplayName = fromResult.UserDisplayName,
            ShareId = fromResult.ShareId,
            IsShared = fromResult.IsShared,
            QuickNoteId = fromResult.QuickNoteId
        };

        return result;
    }

    private static QuickNoteShareWithGroup? DecodeAndValidateQuickNoteGroupSearch(QuickNoteShareWithGroup? fromResult)
    {
        // A null row or a blank GroupId yields null; otherwise the fields are copied into a plain
        // QuickNoteShareWithGroup.
        if (string.IsNullOrWhiteSpace(fromResult?.GroupId))
        {
            return null;
        }

        var result = new QuickNoteShareWithGroup
        {
            GroupId = fromResult.GroupId,
            GroupIid = fromResult.GroupIid,
            GroupDisplayName = fromResult.GroupDisplayName,
            ShareId = fromResult.ShareId,
            IsShared = fromResult.IsShared,
            QuickNoteId = fromResult.QuickNoteId
        };

        return result;
    }

    private static void AddPermissionFilters(Permission hasAnyPermissions, Query queryDefinition)
    {
        // Turns the permission flags into a delimited string of keys for the table-valued
        // function, whose rows are joined on p.UserID to the outer query's UserId.
        var flagDelimitedString = ApplicationUserPermissionsInteractor.GetDelimitedPermissionKeysFromPermissionValue(hasAnyPermissions);
        queryDefinition.JoinTableValuedFunction("dbo.clr_GetUserIDsForUsersGrantedSpecificPermissions(?) AS p", "p.UserID", "DisplayableUsersWithIsShared.UserId", flagDelimitedString);
    }

    /// <summary>
    /// Adds TotalItems so the count column of the paged query maps onto the same row as the item
    /// columns; IPagedSql exposes it to QueryPagedResourceAsync.
    /// </summary>
    private class PagedQuickNoteShareWithUser : QuickNoteShareWithUser, IPagedSql 
    {
        public int TotalItems { get; set; }
    }

    /// <summary>
    /// Group counterpart of the paged user row, used by SearchGroups.
    /// </summary>
    private class PagedQuickNoteShareWithGroup : QuickNoteShareWithGroup, IPagedSql
    {
        public int TotalItems { get; set; }
    }
    
    /// <summary>
    /// Paged row used by Search, and through it by GetByIdAndShareType and Create.
    /// </summary>
    private class PagedQuickNoteShareExisting : QuickNoteShareExisting, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
