/*
 * Builds paged asset searches tied to one saved search, either over all assets or only over the
 * assets already on it. SearchAll starts from the base asset query and applies the advanced
 * filter. It then optionally left-joins a CTE of the saved search's asset ids and narrows the
 * result to active, visible assets, where being on the saved search overrides both limits. Search
 * instead inner-joins the same CTE, so only the saved search's assets come back. Both compile the
 * query, run it through QueryPagedResourceAsync with DecodeAndFilterPagedSqlResultData, and wrap
 * the total and items in a Paged result.
 */
using System.Data;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Extensions;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.AssetManagement;
using Obverel.Domain.DataAccess.Repository.SavedSearch.Assets.Interfaces;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.SavedSearch.Assets;

public class SavedSearchAssetRepository(
    IDbConnection connection,
    ILogger<SavedSearchAssetRepository> logger,
    IUserAndOrgVisibilityWrapper userAndOrgVisibilityWrapper
): AssetRepositoryBase(connection, logger, userAndOrgVisibilityWrapper), ISavedSearchAssetRepository
{
    public async Task<Paged<ViewAsset>> SearchAll(
        AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter,
        ContextUser? contextUser, int? contextSavedSearchIid
    )
    {
        var query = GetBaseQuery()
            .AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);
        
        // The CTE and its left join are added only for a non-null id, and the later raw clauses
        // that read cteSavedSearchAssets.AssetId are guarded by the same null check, so they never
        // name an alias the query lacks.
        AppendAndLeftJoinAssetsOnSavedSearchCte(query, contextSavedSearchIid);
        // The default active-only limit is skipped whenever the filter or any nested filter sets
        // IsActive, so an explicit choice such as IsActive false is not overridden by AI.Inactive
        // = false.
        if (!rootFilter.Filter.DoesFilterOrNestedFilterMeetCriteria(f => f.IsActive != null))
        {
            LimitToOnlyActiveAssetsOrAssetsOnSavedSearch(query, contextSavedSearchIid);    
        }
        LimitToAssetsVisibleToUserOrAlreadyOnSavedSearch(query, contextUser, contextSavedSearchIid);
        // AddPaging's result is assigned back to query, while the helper calls above change the
        // instance they are given in place.
        query = query.AddPaging(rootFilter);
        
        var compiled = Compile(query);
        var records = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(compiled, DecodeAndFilterPagedSqlResultData);
        return new Paged<ViewAsset>(records.TotalItems, records.Items);
    }
    
    /// <summary>
    /// Unlike SearchAll, this adds no active-only or user visibility limit, so inactive assets on
    /// the saved search are returned too.
    /// </summary>
    public async Task<Paged<ViewAsset>> Search(
        AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter,
        int contextSavedSearchIid 
    )
    {
        var query = GetBaseQuery()
            .AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);
        
        LimitToAssetsOnGivenSavedSearch(query, contextSavedSearchIid);
        query = query.AddPaging(rootFilter);

        var compiled = Compile(query);
        var records = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(compiled, DecodeAndFilterPagedSqlResultData);
        return new Paged<ViewAsset>(records.TotalItems, records.Items);
    }

    private void AppendAndLeftJoinAssetsOnSavedSearchCte(Query query, int? contextSavedSearchIid)
    {
        if (contextSavedSearchIid != null)
        {
            AppendAssetOnSavedSearchCteToQuery(query, contextSavedSearchIid.Value, "cteSavedSearchAssets");
            query.LeftJoin("cteSavedSearchAssets", 
                "AI.InvItemID", 
                "cteSavedSearchAssets.AssetId", 
                "=");
        }
    }

    private void LimitToOnlyActiveAssetsOrAssetsOnSavedSearch(Query query, int? contextSavedSearchIid)
    {
        if (contextSavedSearchIid != null)
        {
            // With a saved search, an inactive asset still passes if the left join found it in the
            // CTE: for saved search 12, an inactive asset listed on 12 is kept and an inactive one
            // not listed is dropped. The nested Where groups both tests so the OR stays inside its
            // own parentheses.
            query.Where(w => 
                w.Where("AI.Inactive", false)
                    .OrWhereRaw("cteSavedSearchAssets.AssetId IS NOT NULL"));
        }
        else
        {
            query.Where("AI.Inactive", false);
        }
    }
    
    private void LimitToAssetsVisibleToUserOrAlreadyOnSavedSearch(Query query, ContextUser? contextUser, int? contextSavedSearchIid)
    {
        // No user means no visibility limit at all.
        if (contextUser == null)
        {
            return;
        }

        // True admins and users outside the internal organization also skip the limit, so only
        // internal non-admin users are restricted.
        if (contextUser.EffectivePermissions.IsTrueAdmin || !contextUser.IsInInternalOrganization)
        {
            return;
        }

        // The wrapper gets the query and user before the two left joins that read
        // OrganizationsUsersCanView and UsersUserCanView. Left joins keep every asset row and
        // leave the oucv and uucv columns NULL when nothing matches, which the IS NOT NULL tests
        // below rely on.
        _userAndOrgVisibilityWrapper.AppendUserAndOrgVisibilityTablesToQuery(query, contextUser);
        query.LeftJoin("OrganizationsUsersCanView AS oucv",
            "oucv.OrganizationId", 
            "AI.OrganizationID", 
            "=");
        query.LeftJoin("UsersUserCanView AS uucv",
            "uucv.UserId", 
            "AI.UserID", 
            "=");
        // An asset passes on any one branch: no owner (UserID null or empty and OrganizationID
        // null or 0), owned by this user, matched in oucv or uucv, or already on the saved search.
        // UserID null with OrganizationID 0 passes the first branch, while UserID empty with
        // OrganizationID 7 needs another.
        query.Where(q => 
            q.WhereRaw("(ISNULL(AI.UserID, '') = '' AND ISNULL(AI.OrganizationID, 0)=0)")
                .OrWhere("AI.UserID", contextUser.UserId)
                .OrWhereRaw("oucv.OrganizationID IS NOT NULL")
                .OrWhereRaw("uucv.UserID IS NOT NULL")
                .When(contextSavedSearchIid != null, q1 =>
                    q1.OrWhereRaw("cteSavedSearchAssets.AssetId IS NOT NULL")
                )
            );
    }

    /// <summary>
    /// The inner join drops every asset whose InvItemID has no row in the CTE.
    /// </summary>
    private void LimitToAssetsOnGivenSavedSearch(Query query, int contextSavedSearchIid)
    {
        AppendAssetOnSavedSearchCteToQuery(query, contextSavedSearchIid, "cteSavedSearchAssets");
        query.Join("cteSavedSearchAssets",
            "AI.InvItemID",
            "cteSavedSearchAssets.AssetId",
            "=",
                type: "inner join"
        );
    }

    /// <summary>
    /// Adds the CTE under the caller's alias and returns the same query instance; this class passes
    /// cteSavedSearchAssets, the name its joins and raw clauses use.
    /// </summary>
    public Query AppendAssetOnSavedSearchCteToQuery(Query query, int contextSavedSearchIid, string cteAlias)
    {
        var cteQuery = GetCteQueryForAssetsOnSavedSearch(contextSavedSearchIid);
        query.With(cteAlias, cteQuery);
        return query;
    }

    /// <summary>
    /// The CTE yields AssetId from SavedSearchAssets rows whose SavedSearchId matches the given id.
    /// </summary>
    private static Query GetCteQueryForAssetsOnSavedSearch(int contextSavedSearchIid)
    {
        return new Query("SavedSearchAssets")
            .Where("SavedSearchId", contextSavedSearchIid)
            .Select("AssetId");
    }
}
