/*
 * Searches inventory items in InvItems and checks whether they exist, building SqlKata queries,
 * compiling them and running them through Dapper. Search starts from the shared base query and
 * applies the advanced filter, with AddSimpleFilters as the callback for each simple filter. For
 * some users it then narrows the rows with visibility joins, and finally adds paging. Filters and
 * visibility clauses must be attached before AddPaging, because AddPaging's result is what gets
 * compiled. Each returned row is turned into a ViewAsset by the base class decoder.
 */
using Dapper;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Assets;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static Dapper.SqlMapper;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement {
    public class AssetRepository : AssetRepositoryBase, IAssetRepository {
        public AssetRepository(IDbConnection connection, ILogger<AssetRepository> logger,
            IUserAndOrgVisibilityWrapper userAndOrgVisibilityWrapper) : base(connection, logger, userAndOrgVisibilityWrapper){
        }

        /// <summary>
        /// A null contextUser means no visibility restriction at all. The total count comes from
        /// the TotalItems column that PagedQueriedAsset carries alongside each row.
        /// </summary>
        public async Task<Paged<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> rootFilter, ContextUser contextUser) {

            var  query = GetBaseQuery().AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters); 
              
            AddVisibilityFilterIfNeededForContextUser(query, contextUser);

            var sortSelector = query.AddPaging(rootFilter);

            var querydefinition = Compile(sortSelector);

            var queriedAssets = await _connection.QueryPagedResourceAsync<PagedQueriedAsset, ViewAsset>(querydefinition, DecodeAndFilterPagedSqlResultData);

            return new Paged<ViewAsset>(queriedAssets.TotalItems, queriedAssets.Items);
        }

        

        /// <summary>
        /// Counts the InvItems rows whose InvItemID equals id, so any count of one or more means
        /// true.
        /// </summary>
        public async Task<bool> DoesExist(int id) {
            var sqlResult = Compile(new Query("InvItems").AsCount().Where("InvItemID", id));

            int entityCount = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);

            return entityCount >= 1;
        }

        public async Task<bool> DoAllExist(IEnumerable<int> ids) {
            // Deduplicating keeps the final count comparison valid. For example, [3, 3, 5] becomes
            // [3, 5], and two matching rows then equal the expected 2. ToList also keeps the later
            // Count from enumerating the source again. An empty input returns false.
            ids = ids.Distinct().ToList();

            if (ids.IsNullOrEmpty()) {
                return false;
            }

            var sqlResult = Compile(new Query("InvItems").AsCount().WhereIn("InvItemID", ids));

            int entityCount = await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);

            // True only when every distinct id matched a row; for example, 2 rows found for [3, 5,
            // 9] gives false.
            return entityCount == ids.Count();
        }

        /// <summary>
        /// Returns without adding anything for a null user, for a true admin, and for a user
        /// outside the internal organization. Only internal non-admin users get the visibility
        /// clauses.
        /// </summary>
        private void AddVisibilityFilterIfNeededForContextUser(Query query, ContextUser contextUser) {

            if (contextUser == null) {
                return;
            }

            if (contextUser.EffectivePermissions.IsTrueAdmin || !contextUser.IsInInternalOrganization) {
                return;
            }
            
            _userAndOrgVisibilityWrapper.AppendUserAndOrgVisibilityTablesToQuery(query, contextUser);

            // The joins are left joins, so an asset with no matching viewable organization or user
            // stays in the result with null oucv/uucv columns. That is why the condition below
            // tests those columns with IS NOT NULL rather than relying on the join to remove rows.
            query.LeftJoin("OrganizationsUsersCanView AS oucv", "oucv.OrganizationId", "AI.OrganizationID", "=");
            
            query.LeftJoin("UsersUserCanView AS uucv", "uucv.UserId", "AI.UserID", "=");

            //To view the asset, either the assigned user must be null and the org must be null || the userId is = the context users id || ...
            query.Where(q => q.WhereRaw("(ISNULL(AI.UserID, '') = '' AND ISNULL(AI.OrganizationID, 0)=0)")
                .OrWhere("AI.UserID", contextUser.UserId)
                    .OrWhereRaw("oucv.OrganizationID IS NOT NULL")
                    .OrWhereRaw("uucv.UserID IS NOT NULL"));
        }
    }
}
