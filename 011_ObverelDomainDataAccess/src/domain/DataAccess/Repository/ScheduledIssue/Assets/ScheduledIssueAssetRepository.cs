/*
 * Builds paged asset searches tied to one scheduled issue, either over all assets or only over
 * those already on it. SearchAll starts from the base asset query and applies the advanced filter.
 * It then optionally left-joins a CTE of the issue's asset ids and limits results to active,
 * visible assets, with membership in the issue overriding both limits. Search inner-joins the same
 * CTE so only the issue's assets remain. Both compile the query, run it through
 * QueryPagedResourceAsync with DecodeAndFilterPagedSqlResultData, and wrap the total and items in
 * a Paged result.
 */
using System.Data;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Extensions;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.AssetManagement;
using Obverel.Domain.DataAccess.Repository.ScheduledIssue.Assets.Interfaces;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.ScheduledIssue.Assets;

public class ScheduledIssueAssetRepository(
    IDbConnection connection,
    ILogger<ScheduledIssueAssetRepository> logger,
    IUserAndOrgVisibilityWrapper userAndOrgVisibilityWrapper
): AssetRepositoryBase(connection, logger, userAndOrgVisibilityWrapper), IScheduledIssueAssetRepository
{
    public async Task<Paged<ViewAsset>> SearchAll(
        AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter,
        ContextUser? contextUser, int? contextScheduledIssueId
    )
    {
        var query = GetBaseQuery()
            .AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);
        
        // The CTE and left join exist only for a non-null id, and each raw clause reading
        // cteScheduledIssueAssets.AssetId is guarded by the same check, so the alias is always
        // present when referenced.
        AppendAndLeftJoinAssetsOnScheduledIssueCte(query, contextScheduledIssueId);
        // If the filter or any nested filter sets IsActive, the default AI.Inactive = false limit
        // is skipped, so a request for inactive assets still finds them.
        if (!rootFilter.Filter.DoesFilterOrNestedFilterMeetCriteria(f => f.IsActive != null))
        {
            LimitToOnlyActiveAssetsOrAssetsOnScheduledIssue(query, contextScheduledIssueId);    
        }
        LimitToAssetsVisibleToUserOrAlreadyOnScheduledIssue(query, contextUser, contextScheduledIssueId);
        // AddPaging's result is assigned back to query, while the helpers above change the
        // instance they receive in place.
        query = query.AddPaging(rootFilter);
        
        var compiled = Compile(query);
        var records = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(compiled, DecodeAndFilterPagedSqlResultData);
        return new Paged<ViewAsset>(records.TotalItems, records.Items);
    }
    
    /// <summary>
    /// No active-only or visibility limit is applied here, so inactive assets on the scheduled
    /// issue are included.
    /// </summary>
    public async Task<Paged<ViewAsset>> Search(
        AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter,
        int contextScheduledIssueId 
    )
    {
        var query = GetBaseQuery()
            .AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);
        
        LimitToAssetsOnGivenScheduledIssue(query, contextScheduledIssueId);
        query = query.AddPaging(rootFilter);

        var compiled = Compile(query);
        var records = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(compiled, DecodeAndFilterPagedSqlResultData);
        return new Paged<ViewAsset>(records.TotalItems, records.Items);
    }

    private void AppendAndLeftJoinAssetsOnScheduledIssueCte(Query query, int? contextScheduledIssueId)
    {
        if (contextScheduledIssueId != null)
        {
            AppendAssetOnScheduledIssueCteToQuery(query, contextScheduledIssueId.Value, "cteScheduledIssueAssets");
            query.LeftJoin("cteScheduledIssueAssets", 
                "AI.InvItemID", 
                "cteScheduledIssueAssets.AssetId", 
                "=");
        }
    }

    private void LimitToOnlyActiveAssetsOrAssetsOnScheduledIssue(Query query, int? contextScheduledIssueId)
    {
        if (contextScheduledIssueId != null)
        {
            // With an issue id, inactive assets survive only when the left join matched them: for
            // issue 40, an inactive asset on issue 40 is kept and an inactive asset elsewhere is
            // dropped. The nested Where keeps the OR inside its own parentheses.
            query.Where(w => 
                w.Where("AI.Inactive", false)
                    .OrWhereRaw("cteScheduledIssueAssets.AssetId IS NOT NULL"));
        }
        else
        {
            query.Where("AI.Inactive", false);
        }
    }
    
    private void LimitToAssetsVisibleToUserOrAlreadyOnScheduledIssue(Query query, ContextUser? contextUser, int? contextScheduledIssueId)
    {
        // Without a user, no visibility limit is added.
        if (contextUser == null)
        {
            return;
        }

        // True admins and users outside the internal organization are not limited either, leaving
        // only internal non-admin users restricted.
        if (contextUser.EffectivePermissions.IsTrueAdmin || !contextUser.IsInInternalOrganization)
        {
            return;
        }

        // The wrapper receives the query and user before the left joins on
        // OrganizationsUsersCanView and UsersUserCanView. Those left joins keep every asset and
        // leave oucv and uucv columns NULL on no match, which the IS NOT NULL checks below test.
        _userAndOrgVisibilityWrapper.AppendUserAndOrgVisibilityTablesToQuery(query, contextUser);
        query.LeftJoin("OrganizationsUsersCanView AS oucv",
            "oucv.OrganizationId", 
            "AI.OrganizationID", 
            "=");
        query.LeftJoin("UsersUserCanView AS uucv",
            "uucv.UserId", 
            "AI.UserID", 
            "=");
        // Any one branch admits an asset: unowned (UserID null or empty and OrganizationID null or
        // 0), owned by this user, matched through oucv or uucv, or on the scheduled issue. An
        // asset with UserID empty and OrganizationID 0 passes at once; one with OrganizationID 9
        // must match another branch.
        query.Where(q => 
            q.WhereRaw("(ISNULL(AI.UserID, '') = '' AND ISNULL(AI.OrganizationID, 0)=0)")
                .OrWhere("AI.UserID", contextUser.UserId)
                .OrWhereRaw("oucv.OrganizationID IS NOT NULL")
                .OrWhereRaw("uucv.UserID IS NOT NULL")
                .When(contextScheduledIssueId != null, q1 =>
                    q1.OrWhereRaw("cteScheduledIssueAssets.AssetId IS NOT NULL")
                )
            );
    }

    /// <summary>
    /// The inner join removes every asset whose InvItemID is absent from the CTE.
    /// </summary>
    private void LimitToAssetsOnGivenScheduledIssue(Query query, int contextScheduledIssueId)
    {
        AppendAssetOnScheduledIssueCteToQuery(query, contextScheduledIssueId, "cteScheduledIssueAssets");
        query.Join("cteScheduledIssueAssets",
            "AI.InvItemID",
            "cteScheduledIssueAssets.AssetId",
            "=",
                type: "inner join"
        );
    }

    /// <summary>
    /// Adds the CTE under the given alias and returns the same query instance; this class uses
    /// cteScheduledIssueAssets, the name its joins and raw clauses expect.
    /// </summary>
    public Query AppendAssetOnScheduledIssueCteToQuery(Query query, int contextScheduledIssueId, string cteAlias)
    {
        var cteQuery = GetCteQueryForAssetsOnScheduledIssue(contextScheduledIssueId);
        query.With(cteAlias, cteQuery);
        return query;
    }

    /// <summary>
    /// The CTE selects AssetId from ScheduledIssueAssets rows whose ScheduledIssueId equals the
    /// given id.
    /// </summary>
    private static Query GetCteQueryForAssetsOnScheduledIssue(int contextScheduledIssueId)
    {
        return new Query("ScheduledIssueAssets")
            .Where("ScheduledIssueId", contextScheduledIssueId)
            .Select("AssetId");
    }
}
