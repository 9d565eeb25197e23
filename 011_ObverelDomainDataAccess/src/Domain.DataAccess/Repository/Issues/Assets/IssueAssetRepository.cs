/*
 * Builds and runs SQL queries, via SqlKata and Dapper, that list assets in relation to an issue
 * and that link assets to an issue through IssueAssets rows. SearchAll starts from the base asset
 * query and its filters. When an issue number is given, it left-joins a CTE of that issue's
 * assets, and the active-asset and visibility clauses then refer to that CTE. Search instead
 * inner-joins the same CTE to list only the issue's assets. The CTE join must be added before any
 * clause that refers to cteIssueAssets.AssetId.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Dapper;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Issues.Assets.Interfaces;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Extensions;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;

namespace Obverel.Domain.DataAccess.Repository.Issues.Assets
{
    public class IssueAssetRepository : AssetRepositoryBase, IIssueAssetRepository
    {
        public IssueAssetRepository(IDbConnection connection,
            ILogger<IssueAssetRepository> logger, IUserAndOrgVisibilityWrapper userAndOrgVisibilityWrapper)
            : base(connection, logger, userAndOrgVisibilityWrapper)
        {
        }

        /// <summary>
        ///     Gets a paged list of assets based on a filter, limiting to only active assets or assets already on the passed in
        ///     issue if it is provided. Also limits to assets visible to the current user
        /// </summary>
        public async Task<Paged<ViewAsset>> SearchAll(AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter,
            ContextUser contextUser, int? contextIssueNumber)
        {
            var queryWithFilters = GetBaseQuery().AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);

            // This must run before the two limiting steps below, because with an issue number both
            // reference cteIssueAssets.AssetId, which exists only after this join.
            AppendAndLeftJoinAssetsOnIssueCte(queryWithFilters, contextIssueNumber);
            // An IsActive value anywhere in the filter overrides the default. Without one, the
            // results are limited to active assets, plus any inactive assets already on the issue.
            if (!rootFilter.Filter.DoesFilterOrNestedFilterMeetCriteria(f => f.IsActive != null))
            {
                LimitToOnlyActiveAssetsOrAssetsOnIssue(queryWithFilters, contextIssueNumber);
            }

            // Visibility is applied last and is also relaxed for assets already on the issue, so
            // an issue's existing assets still appear in its search.
            LimitToAssetsVisibleToUserOrAlreadyOnIssue(queryWithFilters, contextUser, contextIssueNumber);

            var queryWithSortAndPaging = queryWithFilters.AddPaging(rootFilter);
            var compiled = Compile(queryWithSortAndPaging);
            // Each row is passed through DecodeAndFilterPagedSqlResultData, which yields the total
            // count and the page of ViewAsset items.
            var pagedAssets = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(compiled,
                DecodeAndFilterPagedSqlResultData);
            return new Paged<ViewAsset>(pagedAssets.TotalItems, pagedAssets.Items);
        }

        /// <summary>
        ///     Gets a paged list of assets based on a filter, limited to the assets on the given issue.
        ///     Will list all assets on the issue regardless of whether they are active or visible.
        /// </summary>
        public async Task<Paged<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter, int contextIssueNumber)
        {
            var queryWithFilters = GetBaseQuery().AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);
            // There is no active or visibility clause here, so inactive assets and assets hidden
            // from the user are still returned when they are on the issue.
            LimitToAssetsOnGivenIssue(queryWithFilters, contextIssueNumber);
            
            var queryWithSortAndPaging = queryWithFilters.AddPaging(rootFilter);
            var compiled = Compile(queryWithSortAndPaging);
            var pagedAssets = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(compiled,
                DecodeAndFilterPagedSqlResultData);
            return new Paged<ViewAsset>(pagedAssets.TotalItems, pagedAssets.Items);
        }

        public async Task AddAssetsToIssue(int issueNumber, IEnumerable<int> assetIds)
        {
            // The input is materialized once, so the emptiness check and the insert values read
            // the same sequence.
            var assetIdList = assetIds.ToList();
            // An empty list returns without touching the database.
            if (!assetIdList.Any())
            {
                return;
            }

            // This is a single multi-row insert with no duplicate check. For example, issue 5 with
            // ids [3, 7] gives the rows (5, 3) and (5, 7).
            var query = new SqlKata.Query("IssueAssets").AsInsert(
                columns: new[]
                {
                    "IssueNumber",
                    "AssetId"
                },
                values: assetIdList.Select(assetId => new object[]
                {
                    issueNumber, assetId
                }).ToArray());

            var compiled = Compile(query);
            await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
        }

        /// <summary>
        ///     Appends a CTE with assets on the given issue to the query and joins to it. The CTE is named "cteIssueAssets"
        /// </summary>
        private void AppendAndLeftJoinAssetsOnIssueCte(SqlKata.Query query, int? contextIssueNumber)
        {
            if (contextIssueNumber != null)
            {
                AppendAssetOnIssueCteToQuery(query, contextIssueNumber.Value, "cteIssueAssets");
                // A left join keeps assets that are not on the issue, and their
                // cteIssueAssets.AssetId is NULL. The later "IS NOT NULL" checks rely on this to
                // detect membership.
                query.LeftJoin("cteIssueAssets", "AI.InvItemID", "cteIssueAssets.AssetId");
            }
        }

        private void LimitToOnlyActiveAssetsOrAssetsOnIssue(SqlKata.Query query, int? contextIssueNumber)
        {
            if (contextIssueNumber != null)
            {
                // For example, with an issue given, an inactive asset passes only when it is on
                // that issue. Without an issue, every inactive asset is excluded.
                query.Where(w => w.Where("AI.Inactive", false).OrWhereRaw("cteIssueAssets.AssetId IS NOT NULL"));
            }
            else
            {
                query.Where("AI.Inactive", false);
            }
        }

        private void LimitToAssetsVisibleToUserOrAlreadyOnIssue(SqlKata.Query query, ContextUser? contextUser,
            int? contextIssue)
        {
            if (contextUser == null)
            {
                return;
            }

            // True admins, and users outside the internal organization, get no visibility
            // restriction at all.
            if (contextUser.EffectivePermissions.IsTrueAdmin || !contextUser.IsInInternalOrganization)
            {
                return;
            }

            // This is called before the joins below, which read from the OrganizationsUsersCanView
            // and UsersUserCanView tables.
            _userAndOrgVisibilityWrapper.AppendUserAndOrgVisibilityTablesToQuery(query, contextUser);

            query.LeftJoin("OrganizationsUsersCanView AS oucv",
                "oucv.OrganizationId", "AI.OrganizationID");

            query.LeftJoin("UsersUserCanView AS uucv",
                "uucv.UserId", "AI.UserID");

            // A row passes when any one of these holds: it has no owner (UserID null or empty and
            // OrganizationID null or 0), it is owned by the user, its organization or user is
            // viewable through the joined tables, or it is on the issue.
            query.Where(q =>
                q.WhereRaw("(ISNULL(AI.UserID, '') = '' AND ISNULL(AI.OrganizationID, 0)=0)")
                    .OrWhere("AI.UserID", contextUser.UserId)
                    .OrWhereRaw("oucv.OrganizationID IS NOT NULL")
                    .OrWhereRaw("uucv.UserID IS NOT NULL")
                    .When(contextIssue != null, q1 => q1.OrWhereRaw("cteIssueAssets.AssetId IS NOT NULL")));
        }

        /// <summary>
        ///     Appends the cteIssueAssets CTE and filters only to assets on that issue.
        /// </summary>
        private void LimitToAssetsOnGivenIssue(SqlKata.Query query, int contextIssue)
        {
            // An inner join drops every asset that has no IssueAssets row for this issue.
            AppendAssetOnIssueCteToQuery(query, contextIssue, "cteIssueAssets")
                .Join("cteIssueAssets", "AI.InvItemID", "cteIssueAssets.AssetId");
        }
        
        /// <summary>
        ///     Appends a CTE to the query with assets on the given issue. The CTE is named by the given alias
        /// </summary>
        private SqlKata.Query AppendAssetOnIssueCteToQuery(SqlKata.Query query, int issueNumber, string cteAlias)
        {
            var cteQuery = GetCteQueryForAssetsOnIssue(issueNumber);
            query.With(cteAlias, cteQuery);
            return query;
        }
        
        private static SqlKata.Query GetCteQueryForAssetsOnIssue(int contextIssueNumber)
        {
            // This yields the AssetId of each IssueAssets row for the issue. Repeated ids would
            // repeat joined rows.
            return new SqlKata.Query("IssueAssets")
                .Where("IssueNumber", contextIssueNumber)
                .Select("AssetId");
        }
    }
}
