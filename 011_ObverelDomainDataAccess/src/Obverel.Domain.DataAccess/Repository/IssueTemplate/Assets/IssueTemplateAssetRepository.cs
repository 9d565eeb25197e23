/*
 * Searches the assets an issue template can use, returning one page of ViewAsset plus a total
 * count. SearchAll optionally joins a CTE of the assets already on a template so those assets stay
 * visible even when inactive or owned by someone else. It also limits results to active assets
 * unless the filter says otherwise and applies per-user visibility. Search instead returns only
 * assets already on the given template, with no active or visibility limits. Every query is
 * filtered, then paged, then compiled and decoded into ViewAsset.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.AssetManagement;
using Obverel.Domain.DataAccess.Repository.IssueTemplate.Assets.Interfaces;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Extensions;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IssueTemplate.Assets
{
    public class IssueTemplateAssetRepository : AssetRepositoryBase, IIssueTemplateAssetRepository
    {
        public IssueTemplateAssetRepository(IDbConnection connection, ILogger<IssueTemplateAssetRepository> logger, IUserAndOrgVisibilityWrapper userAndOrgVisibilityWrapper) : base(connection, logger, userAndOrgVisibilityWrapper)
        {
        }

        public async Task<Paged<ViewAsset>> SearchAll(AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter, ContextUser contextUser, int? contextIssueTemplateId)
        {
            var query = GetBaseQuery().AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);
            // This must run before the two limits below, because both refer to
            // cteIssueTemplateAssets.AssetId. That alias exists only when contextIssueTemplateId
            // is non-null, which is the same condition those limits check before using it.
            AppendAndLeftJoinAssetsOnIssueTemplateCte(query, contextIssueTemplateId);

            // If the filter or any nested filter sets IsActive, the caller controls active status.
            // Otherwise the default active-only limit applies.
            if (!rootFilter.Filter.DoesFilterOrNestedFilterMeetCriteria(f => f.IsActive != null))
            {
                LimitToOnlyActiveAssetsOrAssetsOnIssueTemplate(query, contextIssueTemplateId);
            }

            LimitToAssetsVisibleToUserOrAlreadyOnIssueTemplate(query, contextUser, contextIssueTemplateId);
            // Paging is added after every filter, so the total count and the page reflect the
            // filtered set.
            var pagedQuery = query.AddPaging(rootFilter);

            var result = Compile(pagedQuery);
            // Rows are read as PagedQueriedAsset and turned into ViewAsset by
            // DecodeAndFilterPagedSqlResultData; the total and items are then repacked into a
            // Paged result.
            var pagedData = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(result, DecodeAndFilterPagedSqlResultData);

            return new Paged<ViewAsset>(pagedData.TotalItems, pagedData.Items);
        }

        public async Task<Paged<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter, int contextIssueTemplateId)
        {
            var query = GetBaseQuery().AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters);
            // Uses an inner join, so assets not on the template drop out whatever else the filter
            // allows.
            LimitToAssetsOnGivenIssueTemplate(query, contextIssueTemplateId);
            var pagedQuery = query.AddPaging(rootFilter);

            var result = Compile(pagedQuery);
            var pagedData = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(result, DecodeAndFilterPagedSqlResultData);

            return new Paged<ViewAsset>(pagedData.TotalItems, pagedData.Items);
        }

        private void AppendAndLeftJoinAssetsOnIssueTemplateCte(Query query, int? contextIssueTemplateId)
        {
            if (contextIssueTemplateId != null)
            {
                AppendAssetOnIssueTemplateCteToQuery(query, contextIssueTemplateId.Value, "cteIssueTemplateAssets");
                // A left join keeps every asset. Assets not on the template get a null
                // cteIssueTemplateAssets.AssetId, which the later OR conditions test.
                query.LeftJoin("cteIssueTemplateAssets", "AI.InvItemID", "cteIssueTemplateAssets.AssetId");
            }
        }

        private void LimitToOnlyActiveAssetsOrAssetsOnIssueTemplate(Query query, int? contextIssueTemplateId)
        {
            if (contextIssueTemplateId != null)
            {
                // For example, with template 5 as context, an inactive asset already on template 5
                // still appears, while other inactive assets are dropped.
                query.Where(w => w
                    .Where("AI.Inactive", false)
                    .OrWhereRaw("cteIssueTemplateAssets.AssetId IS NOT NULL")
                );
            }
            else
            {
                query.Where("AI.Inactive", false);
            }
        }

        private void LimitToAssetsVisibleToUserOrAlreadyOnIssueTemplate(Query query, ContextUser contextUser, int? contextIssueTemplateId)
        {
            // No restriction is added for a null user, a true admin, or a user whose
            // IsInInternalOrganization is false. Only internal-organization users who are not
            // admins reach the filtering below.
            if (contextUser == null ||
                contextUser.EffectivePermissions.IsTrueAdmin ||
                !contextUser.IsInInternalOrganization)
            {
                return;
            }

            // This runs before the left joins on OrganizationsUsersCanView and UsersUserCanView,
            // which read from those names.
            _userAndOrgVisibilityWrapper.AppendUserAndOrgVisibilityTablesToQuery(query, contextUser);
            query.LeftJoin("OrganizationsUsersCanView AS oucv", "oucv.OrganizationId", "AI.OrganizationID");
            query.LeftJoin("UsersUserCanView AS uucv", "uucv.UserId", "AI.UserID");
            // An asset passes if it has no user and no organization (empty string and 0 count as
            // none), or if it belongs to the context user. It also passes if the left joins
            // matched a viewable organization or user, or, when a template is given, if it is
            // already on that template.
            query.Where(q => q
                .WhereRaw("(ISNULL(AI.UserID, '') = '' AND ISNULL(AI.OrganizationID, 0)=0)")
                .OrWhere("AI.UserID", contextUser.UserId)
                .OrWhereRaw("oucv.OrganizationID IS NOT NULL")
                .OrWhereRaw("uucv.UserID IS NOT NULL")
                .When(contextIssueTemplateId != null, q1 => q1
                    .OrWhereRaw("cteIssueTemplateAssets.AssetId IS NOT NULL")
                )
            );
        }

        private void LimitToAssetsOnGivenIssueTemplate(Query query, int contextIssueTemplateId)
        {
            AppendAssetOnIssueTemplateCteToQuery(query, contextIssueTemplateId, "cteIssueTemplateAssets");
            query.Join("cteIssueTemplateAssets", "AI.InvItemID", "cteIssueTemplateAssets.AssetId");
        }


        /// <summary>
        /// Attaches the CTE under the caller's alias and returns the same query instance.
        /// </summary>
        public Query AppendAssetOnIssueTemplateCteToQuery(Query query, int contextIssueTemplateId, string cteAlias)
        {
            var cteQuery = GetCteQueryForAssetsOnIssueTemplate(contextIssueTemplateId);
            query.With(cteAlias, cteQuery);
            return query;
        }
        /// <summary>
        /// Yields one AssetId row per IssueTemplateAssets entry for the template, which the callers
        /// join on AI.InvItemID.
        /// </summary>
        private static Query GetCteQueryForAssetsOnIssueTemplate(int contextIssueTemplateId)
        {
            return new Query("IssueTemplateAssets")
                    .Where("IssueTemplateId", contextIssueTemplateId)
                    .Select("AssetId");
        }
    }
}
