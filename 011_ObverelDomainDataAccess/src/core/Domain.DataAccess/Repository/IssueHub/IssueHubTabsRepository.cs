/*
 * Reads and writes IssueHub tab rows and their dependent filter, column, sort and sharing rows,
 * using Dapper for hand-written SQL and SqlKata for the queries it builds. GetPaged builds a
 * SqlKata query from GetBaseQuery and AddFiltering, compiles it, and maps each row through
 * IncludeRestrictions, which attaches group and organization restrictions that were fetched once
 * before the query ran. CloneTab and DeleteTab each send one multi-statement T-SQL batch, so every
 * step of a clone or delete goes to the server in a single round trip. Every audit column is set
 * from the caller's user id and the server's GETDATE().
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.IssueHubViews;
using Obverel.Domain.Models.Restrictions;
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Compilers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IssueHubTabDataModel = Obverel.Domain.DataAccess.Models.IssueHub.IssueHubTab;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IssueHub
{
    /// <summary>
    /// Besides the tab-specific interface, it answers existence checks keyed by the tab Guid, with
    /// and without the active flag.
    /// </summary>
    public class IssueHubTabsRepository : DapperRepository, IIssueHubTabsRepository, IExistingActiveEntityRepository<Guid>, IExistingEntityRepository<Guid>
    {
        /// <summary>
        /// Used only by GetPaged, to load the sharing restrictions for the IssueHubTab entity type.
        /// </summary>
        private readonly IRestrictionsRepository _restrictionsRepository;

        public IssueHubTabsRepository(
            IDbConnection connection,
            ILogger<IssueHubTabsRepository> logger,
            IRestrictionsRepository restrictionsRepository
        ) : base(connection, logger)
        {
            _restrictionsRepository = restrictionsRepository;
        }

        /// <summary>
        /// Renames a tab and stamps it as modified; an unknown id updates zero rows and raises no
        /// error.
        /// </summary>
        public Task UpdateTab(Guid id, string tabName, string initiatingUser) => _connection.ExecuteAsync(@"
                UPDATE [IssueHubTabs]
                    SET [DisplayName] = @tabName,
                        [ModifiedBy] = @initiatingUser,
                        [ModifiedDate] = GETDATE()
                    WHERE [Id] = @id",
                new { id, tabName, initiatingUser }
            );

        /// <summary>
        /// DisplayOrder is a double, and it is written exactly as given; no other tab is
        /// renumbered.
        /// </summary>
        public async Task UpdateTabOrder(string userId, Guid tabId, double displayOrder) =>
            await _connection.ExecuteAsync(
                @"
                UPDATE [IssueHubTabs] 
                SET
                    [DisplayOrder] = @DisplayOrder,
                    [ModifiedBy] = @UserId,
                    [ModifiedDate] = GETDATE()
                WHERE
                    [Id] = @TabId;",
                new
                {
                    UserId = userId,
                    TabId = tabId,
                    DisplayOrder = displayOrder,
                }
            );

        /// <summary>
        /// Returns one page of tab views, each with its own sharing restrictions attached.
        /// </summary>
        public async Task<Obverel.Domain.Models.Paged<ExistingIssueHubView>> GetPaged(IssueHubViewFilter filter)
        {
            // The restrictions for all tabs are loaded up front, once per call rather than once
            // per row, and are matched to rows in memory by IncludeRestrictions.
            var orgRestrictions = await _restrictionsRepository.GetOrganizationRestrictionRestrictionsByEntityType(RestrictedEntityType.IssueHubTab);
            var groupRestrictions = await _restrictionsRepository.GetGroupRestrictionsByEntityType(RestrictedEntityType.IssueHubTab);

            // Filtering is applied to the base query before paging, so the page is cut from the
            // filtered rows.
            var query = AddFiltering(filter, GetBaseQuery()).AddPaging(filter);

            var sqlResult = Compile(query);

            // The mapper delegate turns each PagedIssueHubView row into an ExistingIssueHubView
            // with its restrictions attached.
            return await _connection.QueryPagedResourceAsync<PagedIssueHubView, ExistingIssueHubView>(sqlResult,
                views => IncludeRestrictions(views, groupRestrictions, orgRestrictions), default);
        }

        private static Query AddFiltering(IssueHubViewFilter filter, Query query)
        {
            // The active filter reads the Active column, which the base query exposes under the
            // alias IsActive.
            return query
                .DefaultBooleanFilter(filter.IsActive, $"IHT.Active");
        }

        private static Query GetBaseQuery()
        {
            // The left join keeps tabs whose ModifiedBy has no matching user; ModifiedByIid is
            // then null rather than the row being dropped.
            return new Query($"IssueHubTabs AS IHT")
                .Select(
                    $"IHT.Id",
                    $"IHT.DisplayName",
                    $"IHT.DisplayOrder",
                    $"IHT.IsSystem",
                    $"IHT.Active AS IsActive",
                    $"IHT.ModifiedBy",
                    $"IHT.ModifiedDate",

                    $"U.UserNbr AS ModifiedByIid"
                )
                .LeftJoin($"Users AS U", "U.UserID", "IHT.ModifiedBy");
        }

        /// <summary>
        /// Copies the paged row into a new view and adds the restrictions whose ItemID equals the
        /// row's Id.
        /// </summary>
        private ExistingIssueHubView IncludeRestrictions(
            PagedIssueHubView pagedRecord,
            IEnumerable<GroupSharedWith> groupRestrictions,
            IEnumerable<OrganizationSharedWith> organizationRestrictions
        )
        {
            // Rows with an empty Guid as Id are mapped to null and get no restrictions.
            if(pagedRecord.Id != Guid.Empty)
            {
                return new PagedIssueHubView()
                {
                    DisplayName = pagedRecord.DisplayName,
                    DisplayOrder = pagedRecord.DisplayOrder,
                    Id = pagedRecord.Id,
                    IsActive = pagedRecord.IsActive,
                    IsSystem = pagedRecord.IsSystem,
                    ModifiedBy = pagedRecord.ModifiedBy,
                    ModifiedDate = pagedRecord.ModifiedDate,
                    ModifiedByIid = pagedRecord.ModifiedByIid,
                    TotalItems = pagedRecord.TotalItems,

                    Restrictions = new Restrictions()
                    {
                        GroupRestrictions = groupRestrictions
                                                .Where(r => r.ItemID.ToUpperInvariant() == pagedRecord.Id.ToString().ToUpperInvariant()),
                        OrganizationRestrictions = organizationRestrictions
                                                .Where(r => r.ItemID.ToUpperInvariant() == pagedRecord.Id.ToString().ToUpperInvariant()),
                    }
                };
            }

            return null;
        }

        public Task<IEnumerable<IssueHubTabDataModel>> GetAllTabs()
        {
            // Returns every tab, active or not, sorted by DisplayOrder ascending.
            return _connection.QueryAsync<IssueHubTabDataModel>(@"
                SELECT [Id], [DisplayName], [DisplayOrder], [IsSystem], [ModifiedBy], [ModifiedDate], [Active] AS [IsActive]
                    FROM [IssueHubTabs]
                    ORDER BY [DisplayOrder]
                ");
        }

        public Task<int> GetActiveTabCount()
        {
            // Counts only tabs whose Active flag is 1.
            return _connection.QuerySingleAsync<int>(@"SELECT COUNT([Id]) FROM [IssueHubTabs] WHERE [Active] = 1");
        }

        public Task<IssueHubTabDataModel> GetTabWithId(string id)
        {
            // Returns null when no tab has this id.
            return _connection.QueryFirstOrDefaultAsync<IssueHubTabDataModel>(@"
                SELECT [Id], [DisplayName], [DisplayOrder], [IsSystem], [ModifiedBy], [ModifiedDate], [Active] AS [IsActive]
                    FROM [IssueHubTabs]
                    WHERE [IssueHubTabs].[Id] = @id
                ",
                new { id }
            );
        }

        /// <summary>
        /// Toggles the Active flag and stamps the modifier; it does not check IsSystem, so system
        /// tabs can be deactivated too.
        /// </summary>
        public Task SetTabState(string id, bool isActive, string initiatingUser) => _connection.ExecuteAsync(@"
                UPDATE [IssueHubTabs]
                    SET [Active] = @isActive,
                        [ModifiedBy] = @initiatingUser,
                        [ModifiedDate] = GETDATE()
                    WHERE [Id] = @id
                ",
                new { id, isActive, initiatingUser }
            );


        /// <summary>
        /// Creates a new tab that is active and not a system tab, and returns the Id the database
        /// generated for it.
        /// </summary>
        public Task<Guid> AddTab(string displayName, double displayOrder, string initiatingUser)
        {
            if (string.IsNullOrWhiteSpace(displayName))
            {
                // This shouldn't ever happen without circuimventing of the UI, errors here would be probably catestrophic
                throw new ArgumentException($"{nameof(displayName)} must not be blank", nameof(displayName));
            }
            // The Id column is not supplied, so the database assigns it. OUTPUT INTO a table
            // variable captures that value, and the final SELECT returns it as the scalar result.
            return _connection.ExecuteScalarAsync<Guid>(@"
                DECLARE @InsertedId TABLE(Id [UNIQUEIDENTIFIER] NOT NULL);
                INSERT INTO [dbo].[IssueHubTabs]
                    ([DisplayName], [DisplayOrder], [Active], [IsSystem], [ModifiedBy], [ModifiedDate])
                    OUTPUT [INSERTED].[Id] INTO @InsertedId
                    VALUES (@displayName, @displayOrder, 1, 0, @initiatingUser, GETDATE());
                SELECT TOP 1 [Id] FROM @InsertedId;
                ", new { displayName, displayOrder, initiatingUser });
        }


        /// <summary>
        /// Clones an existing IssueHub tab
        /// </summary>
        /// <param name="tabIdToClone">Id of the IssueHub tab to clone</param>
        /// <param name="displayName">The new display name.</param>
        /// <param name="displayOrder">The new display order. It should be the same as the source tab for callers that don't care. Using
        /// GetHighestDisplayOrder() is recommended if creating a totally new tab that is not based on an existing one.</param>
        /// <param name="initiatingUser">Id of the user creating the clone</param>
        /// <returns>The id of the new tab</returns>
        /// <exception cref="ArgumentException">Thrown when the display name is blank</exception>
        public Task<Guid> CloneTab(Guid tabIdToClone, string displayName, double displayOrder, string initiatingUser)
        {
            if (string.IsNullOrWhiteSpace(displayName))
            {
                // This shouldn't ever happen without circuimventing of the UI, errors here would be probably catestrophic
                throw new ArgumentException($"{nameof(displayName)} must not be blank", nameof(displayName));
            }
            // Copies the tab row, its column selections, its filters with all their typed values,
            // and its sorts. Each copied row gets a new NEWID() key and the caller as modifier.
            // The new tab keeps the source's Active flag but is always created with IsSystem = 0.
            return _connection.ExecuteScalarAsync<Guid>(@"
                DECLARE @NewTab TABLE (TabId UNIQUEIDENTIFIER)
                DECLARE @NewTabFilters TABLE (OldFilterId UNIQUEIDENTIFIER, NewFilterId UNIQUEIDENTIFIER)
                DECLARE @NewTabId UNIQUEIDENTIFIER

                INSERT INTO [IssueHubTabs] ([Id], [DisplayName], [DisplayOrder], [IsSystem], [ModifiedBy], [ModifiedDate], [Active])
                OUTPUT [INSERTED].[Id] INTO @NewTab
                SELECT
                    NEWID(),
                    @displayName,
                    @displayOrder,
                    0,
                    @initiatingUser,
                    GETDATE(),
                    [iht].[Active]
                FROM [IssueHubTabs] [iht]
                WHERE [iht].[Id] = @TabIdToClone

                SELECT TOP 1 @NewTabId = [TabId] FROM @NewTab

                INSERT INTO [IssueHubColumnSelections] ([Id], [IssueHubTabId], [UdfOrColumnId], [IsUDF], [Order], [ModifiedBy], [ModifiedDate])
                SELECT
                    NEWID(),
                    @NewTabId,
                    [ihcs].[UdfOrColumnId],
                    [ihcs].[IsUDF],
                    [ihcs].[Order],
                    @initiatingUser,
                    GETDATE()
                FROM [IssueHubColumnSelections] [ihcs]
                WHERE [ihcs].[IssueHubTabId] = @TabIdToClone

                MERGE INTO [IssueHubFilters] AS [TARGET]
                USING (
                    SELECT
                        NEWID() [NewId],
                        [ihf].[Id] [OldId],
                        @NewTabId [TabId],
                        [ihf].[UdfOrColumnId],
                        [ihf].[IsUDF],
                        @initiatingUser [ModifiedBy],
                        GETDATE() [ModifiedDate]
                    FROM [IssueHubFilters] [ihf]
                    WHERE [ihf].[IssueHubTabId] = @TabIdToClone
                )AS [SOURCE] ON
                    [SOURCE].[NewId] = [TARGET].[Id] 
                    AND [SOURCE].[TabId] = [TARGET].[IssueHubTabId]
                WHEN NOT MATCHED BY TARGET THEN
                INSERT VALUES (
                    [SOURCE].[NewId],
                    [SOURCE].[TabId],
                    [SOURCE].[UdfOrColumnId],
                    [SOURCE].[IsUDF],
                    [SOURCE].[ModifiedBy],
                    [SOURCE].[ModifiedDate]
                    )
                OUTPUT [SOURCE].[OldId], [SOURCE].[NewId] INTO @NewTabFilters;

                INSERT INTO [IssueHubFilterDateValues] ([Id], [IssueHubFilterId], [IssueHubFilterDateRangeId], [StartDate], [EndDate])
                SELECT
                    NEWID(),
                    [ntf].[NewFilterId],
                    [ihfdv].[IssueHubFilterDateRangeId],
                    [ihfdv].[StartDate],
                    [ihfdv].[EndDate]
                FROM [IssueHubFilterDateValues] [ihfdv]
                INNER JOIN @NewTabFilters [ntf] ON [ntf].[OldFilterId] = [ihfdv].[IssueHubFilterId]

                INSERT INTO [IssueHubFilterDoubleValues] ([Id], [IssueHubFilterId], [ValueStart], [ValueEnd])
                SELECT
                    NEWID(),
                    [ntf].[NewFilterId],
                    [ihfdv].[ValueStart],
                    [ihfdv].[ValueEnd]
                FROM [IssueHubFilterDoubleValues] [ihfdv]
                INNER JOIN @NewTabFilters [ntf] ON [ntf].[OldFilterId] = [ihfdv].[IssueHubFilterId]

                INSERT INTO [IssueHubFilterIntegerValues] ([Id], [IssueHubFilterId], [Value])
                SELECT
                    NEWID(),
                    [ntf].[NewFilterId],
                    [ihfiv].[Value]
                FROM [IssueHubFilterIntegerValues] [ihfiv]
                INNER JOIN @NewTabFilters [ntf] ON [ntf].[OldFilterId] = [ihfiv].[IssueHubFilterId]

                INSERT INTO [IssueHubFilterIntegerRangeValues] ([Id], [IssueHubFilterId], [ValueStart], [ValueEnd])
                SELECT
                    NEWID(),
                    [ntf].[NewFilterId],
                    [ihfirv].[ValueStart],
                    [ihfirv].[ValueEnd]
                FROM [IssueHubFilterIntegerRangeValues] [ihfirv]
                INNER JOIN @NewTabFilters [ntf] ON [ntf].[OldFilterId] = [ihfirv].[IssueHubFilterId]

                INSERT INTO [IssueHubFilterStringValues] ([Id], [IssueHubFilterId], [Value])
                SELECT
                    NEWID(),
                    [ntf].[NewFilterId],
                    [ihfsv].[Value]
                FROM [IssueHubFilterStringValues] [ihfsv]
                INNER JOIN @NewTabFilters [ntf] ON [ntf].[OldFilterId] = [ihfsv].[IssueHubFilterId]

                INSERT INTO [IssueHubFilterYesNoValues] ([Id], [IssueHubFilterId], [Value])
                SELECT
                    NEWID(),
                    [ntf].[NewFilterId],
                    [ihfynv].[Value]
                FROM [IssueHubFilterYesNoValues] [ihfynv]
                INNER JOIN @NewTabFilters [ntf] ON [ntf].[OldFilterId] = [ihfynv].[IssueHubFilterId]

                INSERT INTO [IssueHubSorts] ([Id], [IssueHubTabId], [ColumnName], [UdfOrColumnId], [IsUDF], [SortDirection], [ModifiedBy], [ModifiedDate])
                SELECT
                    NEWID(),
                    @NewTabId,
                    [ihs].[ColumnName],
                    [ihs].[UdfOrColumnId],
                    [ihs].[IsUDF],
                    [ihs].[SortDirection],
                    @initiatingUser,
                    GETDATE()
                FROM [IssueHubSorts] [ihs]
                WHERE [ihs].[IssueHubTabId] = @TabIdToClone

                SELECT @NewTabId;
                ", new {
                    tabIdToClone,
                    displayName,
                    displayOrder,
                    initiatingUser
                });
        }
        
        /// <summary>
        /// Gives callers a base value for ordering a brand-new tab after the existing ones.
        /// </summary>
        public async Task<double> GetHighestDisplayOrder()
        {
            // MAX over an empty table returns NULL, which becomes 0 here. With tabs ordered 1.0,
            // 2.5 and 4.0, the result is 4.0.
            return await _connection.ExecuteScalarAsync<double?>(@"
                SELECT MAX([DisplayOrder]) FROM [dbo].[IssueHubTabs];
                ") ?? 0;
        }

        /// <summary>
        /// Deletes a non-system tab together with its filters, column selections and sharing rows,
        /// then records the deleted keys against the user who started the delete.
        /// </summary>
        public Task DeleteTab(string userId, Guid id)
        {
            // The early RETURN makes the whole batch a no-op for system tabs. The tab delete
            // itself also requires IsSystem = 0. Child rows are deleted before the tab row. Each
            // delete writes the table name and the deleted Id into the audit table variable, which
            // is passed to the audit procedure at the end. SharedWith deletions are not recorded
            // in that variable.
            return _connection.ExecuteAsync(@"
                DECLARE @IssueHub_DeletesToAudit ctAdminAuditHistory_RowKeys
                IF EXISTS (SELECT 1 FROM IssueHubTabs WHERE id = @id AND IsSystem = 1) RETURN
               
                DELETE FROM issueHubFilters 
                    OUTPUT 'issueHubFilters' AS ChangedTable, DELETED.Id AS RowKey INTO @IssueHub_DeletesToAudit
                    WHERE IssueHubTabId = @id

                DELETE FROM IssueHubColumnSelections 
                    OUTPUT 'IssueHubColumnSelections' AS ChangedTable, DELETED.Id AS RowKey INTO @IssueHub_DeletesToAudit
                    WHERE IssueHubTabId = @id
                
                DELETE FROM IssueHubTabs
                    OUTPUT 'IssueHubTabs' AS ChangedTable, DELETED.Id AS RowKey INTO @IssueHub_DeletesToAudit
                    WHERE id = @id AND IsSystem = 0

                DELETE FROM SharedWith
                    WHERE Item='IssueHubTab' AND ItemId = @id

                EXEC spAdminAuditHistory_SetInitiatingUserIdForDeletes @userId, @IssueHub_DeletesToAudit",
                new { id, userId }
            );
        }

        /// <summary>
        /// Returns true when at least one tab row has this id, whether it is active or inactive.
        /// </summary>
        public async Task<bool> DoesExist(Guid id)
        {
            var query = new Query($"IssueHubTabs")
                .AsCount()
                .Where($"Id", id);

            // A new SQL Server compiler is built for each call because this count query does not
            // go through the base class's Compile.
            var compiler = new SqlServerCompiler { UseLegacyPagination = false };
            var sqlResult = compiler.Compile(query);

            // Dapper receives the named bindings from SqlKata, so the Guid is sent as a parameter
            // rather than written into the SQL text.
            var count = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            return 1 <= count;
        }

        /// <summary>
        /// Same count as DoesExist, with an extra condition that Active is true, so an inactive tab
        /// returns false.
        /// </summary>
        public async Task<bool> DoesExistInActiveState(Guid id)
        {
            var query = new Query($"IssueHubTabs")
                .AsCount()
                .Where($"Id", id)
                .Where($"Active", true);

            var compiler = new SqlServerCompiler { UseLegacyPagination = false };
            var sqlResult = compiler.Compile(query);

            var count = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            // The count is compared against 1 instead of tested for equality, so duplicate matches
            // still count as existing.
            return 1 <= count;
        }
    }
}
