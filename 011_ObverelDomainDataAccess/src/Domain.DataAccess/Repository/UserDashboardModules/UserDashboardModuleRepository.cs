/*
 * Reads and updates per-user dashboard module rows in the UserDashboardModules table, building SQL
 * with SqlKata and running it through Dapper on the injected connection. Search starts from
 * GetBaseQuery, applies the advanced filter through AddFilters, adds paging, compiles the query
 * and maps each returned row with Transform. The column aliases in GetBaseQuery must match the
 * property names of PagedUserDashboardModule so that rows bind by name. Update writes only the
 * three display settings of one row.
 */
using Dapper;
using SqlKata;
using System.Data;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.UserDashboardModules.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDashboardModule;
using Obverel.Domain.Models.UserDashboardModules;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.UserDashboardModules
{
    public class UserDashboardModuleRepository(
        IDbConnection connection,
        ILogger<UserDashboardModuleRepository> logger
    ) : DapperRepository(connection, logger), IUserDashboardModuleRepository
    {
        public async Task<Paged<ViewUserDashboardModule>> Search(UserDashboardModuleRootFilter filter)
        {
            // AddFilters names columns through the UDM alias, so the filters only work on a query
            // that starts from GetBaseQuery.
            var result = Compile(GetBaseQuery()
                .AddAdvancedFilter(filter.Filter, AddFilters)
                .AddPaging(filter));

            return await _connection.QueryPagedResourceAsync<PagedUserDashboardModule, ViewUserDashboardModule>(
                result, Transform);
        }

        public async Task Update(UpdateUserDashboardModule userDashboardModule)
        {
            // Only Expanded, ShouldDisplayChart and ShouldDisplayDataTable are set, so UserID,
            // DashboardModuleID, Side and DisplayOrder keep their stored values.
            var query = new Query("UserDashboardModules")
                .AsUpdate(new
                {
                    userDashboardModule.Expanded,
                    userDashboardModule.ShouldDisplayChart,
                    userDashboardModule.ShouldDisplayDataTable
                })
                .Where("UserDashboardModuleID", userDashboardModule.Id);

            var result = Compile(query);
            // The affected-row count is discarded, so an Id that matches no row completes without
            // an error.
            await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
        }

        /// <summary>
        /// A row whose Id is 0 maps to null instead of a view object; any other row has all eight
        /// fields copied.
        /// </summary>
        private static ViewUserDashboardModule? Transform(PagedUserDashboardModule encodedUserDashboardModule) =>
            encodedUserDashboardModule.Id == 0 ? null : new ViewUserDashboardModule
            {
                Id = encodedUserDashboardModule.Id,
                UserID = encodedUserDashboardModule.UserID,
                DashboardModuleID = encodedUserDashboardModule.DashboardModuleID,
                Side = encodedUserDashboardModule.Side,
                DisplayOrder = encodedUserDashboardModule.DisplayOrder,
                Expanded = encodedUserDashboardModule.Expanded,
                ShouldDisplayDataTable = encodedUserDashboardModule.ShouldDisplayDataTable,
                ShouldDisplayChart = encodedUserDashboardModule.ShouldDisplayChart
            };

        private static Query GetBaseQuery() =>
            new Query("UserDashboardModules AS UDM")
                .Select(
                    "UDM.UserDashboardModuleID AS Id",
                    "UDM.UserID AS UserID",
                    "UDM.DashboardModuleID AS DashboardModuleID",
                    "UDM.Side AS Side",
                    "UDM.DisplayOrder AS DisplayOrder",
                    "UDM.Expanded AS Expanded",
                    "UDM.ShouldDisplayDataTable AS ShouldDisplayDataTable",
                    "UDM.ShouldDisplayChart AS ShouldDisplayChart"
                );

        /// <summary>
        /// Each helper receives the same IsOr flag. Id needs its column written out because the
        /// column is UserDashboardModuleID, while the other properties share their column names and
        /// can use nameof. UserID goes through the string filter, not the int one.
        /// </summary>
        private static Query AddFilters(Query query, UserDashboardModuleFilter filter) =>
            query.DefaultIntFilter(filter.Id, "UDM.UserDashboardModuleID", filter.IsOr)
                .DefaultStringFilter(filter.UserID, $"UDM.{nameof(filter.UserID)}", filter.IsOr)
                .DefaultIntFilter(filter.DashboardModuleID, $"UDM.{nameof(filter.DashboardModuleID)}", filter.IsOr)
                .DefaultIntFilter(filter.Side, $"UDM.{nameof(filter.Side)}", filter.IsOr)
                .DefaultIntFilter(filter.DisplayOrder, $"UDM.{nameof(filter.DisplayOrder)}", filter.IsOr)
                .DefaultBooleanFilter(filter.Expanded, $"UDM.{nameof(filter.Expanded)}", filter.IsOr)
                .DefaultBooleanFilter(filter.ShouldDisplayDataTable, $"UDM.{nameof(filter.ShouldDisplayDataTable)}", filter.IsOr)
                .DefaultBooleanFilter(filter.ShouldDisplayChart, $"UDM.{nameof(filter.ShouldDisplayChart)}", filter.IsOr)
                ;

        /// <summary>
        /// Adds the TotalItems property that IPagedSql requires to the view fields, so one row type
        /// is used for both the items and the total count.
        /// </summary>
        private class PagedUserDashboardModule : ViewUserDashboardModule, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
