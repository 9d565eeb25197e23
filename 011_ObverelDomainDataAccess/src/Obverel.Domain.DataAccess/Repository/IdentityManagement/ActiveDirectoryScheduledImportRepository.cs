/*
 * Reads and deletes ADScheduledImports rows, which are the scheduled Active Directory imports for
 * each parameter set and group or OU. GetBaseQuery builds one filtered query with the modifying
 * user joined in. Search pages that query and passes each row through Transform, while GetAll and
 * GetByID run it unpaged and map straight to the view type. Delete goes through the shared
 * auditing delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class ActiveDirectoryScheduledImportRepository : DapperRepository, IActiveDirectoryScheduledImportRepository
    {
        public ActiveDirectoryScheduledImportRepository(IDbConnection connection, ILogger<ActiveDirectoryScheduledImportRepository> logger) : base(connection, logger) { }
        /// <summary>
        /// No sort-mapping dictionary is passed to AddPaging here, so AddPaging gets only the
        /// filter.
        /// </summary>
        public async Task<Paged<ViewActiveDirectoryScheduledImport>> Search(ActiveDirectoryScheduledImportFilter filter) => await _connection.QueryPagedResourceAsync<PagedActiveDirectoryScheduledImports, ViewActiveDirectoryScheduledImport>(
            Compile(GetBaseQuery(filter).AddPaging(filter)),
            Transform
        );

        /// <summary>
        /// Each filter field targets its own column with an int, string, date or boolean filter.
        /// The left join keeps schedules whose ModifiedBy matches no user. The ModifiedBy filter
        /// text goes through the HTML encoder before it is applied to the user columns.
        /// </summary>
        private static Query GetBaseQuery(ActiveDirectoryScheduledImportFilter filter) => new Query("ADScheduledImports AS a")
            .Select("a.{ ScheduleID, ADParametersID, ADGroupOU, ADFreq, ADDay, ADTime, ADLastImportDate, ADTimeToRun, ADNewFlag, ADInactive }")
            .DefaultIntFilter(filter.ScheduleID, "a.ScheduleID")
            .DefaultIntFilter(filter.ADParametersID, "a.ADParametersID")
            .DefaultStringFilter(filter.ADGroupOU, "a.ADGroupOU")
            .DefaultStringFilter(filter.ADFreq, "a.ADFreq")
            .DefaultStringFilter(filter.ADDay, "a.ADDay")
            .DefaultDateFilter(filter.ADTime, "a.ADTime")
            .DefaultDateFilter(filter.ADLastImportDate, "a.ADLastImportDate")
            .DefaultDateFilter(filter.ADTimeToRun, "a.ADTimeToRun")
            .DefaultBooleanFilter(filter.ADNewFlag, "a.ADNewFlag")
            .DefaultBooleanFilter(filter.ADInactive, "a.ADInactive")
            .LeftJoin("Users AS modified", "modified.UserId", "a.ModifiedBy", "=")
            .ReferencedEntitySelect("modified", "DisplayName", "UserID", "UserNbr", "ModifiedBy")
            .AddReferencedEntityStringFilter(filter.ModifiedBy, "modified.UserId", "modified.UserNbr", "modified.DisplayName", HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode);

        private static ViewActiveDirectoryScheduledImport Transform(PagedActiveDirectoryScheduledImports import)
        {
            // Rows with an ADParametersID of 0 become null. The value checked is the parameter
            // set, not ScheduleID.
            if (import.ADParametersID == 0) return null;

            import.ModifiedBy = new ReferencedEntityStringId
            {
                Id = import.ModifiedById,
                Name = import.ModifiedByName,
                Iid = import.ModifiedByIid
            };

            return import;
        }

        public Task Delete(int id, string initiatingUserId)
        {
            // Along with the delete, the auditing helper receives the key column name and the
            // initiating user.
            var query = CompileDeleteForAdminAuditing(new Query("ADScheduledImports").AsDelete().Where("ScheduleID", id), "ScheduleID", initiatingUserId);
            return _connection.ExecuteAsync(query.Sql, query.NamedBindings);
        }

        public async Task<IEnumerable<ViewActiveDirectoryScheduledImport>> GetAll()
        {
            var filter = new ActiveDirectoryScheduledImportFilter();
            // This skips Transform, so the joined modified-by columns are not assembled into
            // ModifiedBy, and rows with an ADParametersID of 0 are returned as they are.
            var query = Compile(GetBaseQuery(filter));
            return await _connection.QueryAsync<ViewActiveDirectoryScheduledImport>(query.Sql, query.NamedBindings);
        }

        public async Task<ViewActiveDirectoryScheduledImport> GetByID(int id)
        {
            // Only ScheduleID is filtered. FirstOrDefault returns null when no schedule has that
            // ID.
            var filter = new ActiveDirectoryScheduledImportFilter() { ScheduleID = id };
            var query = Compile(GetBaseQuery(filter));
            IEnumerable<ViewActiveDirectoryScheduledImport> scheduledImports = (await _connection.QueryAsync<ViewActiveDirectoryScheduledImport>(query.Sql, query.NamedBindings));

            return scheduledImports.FirstOrDefault();
        }

        /// <summary>
        /// Paged row type: TotalItems for IPagedSql, plus the flat modified-by columns that
        /// Transform reads.
        /// </summary>
        private class PagedActiveDirectoryScheduledImports : ViewActiveDirectoryScheduledImport, IPagedSql
        {
            public int TotalItems { get; set; }
            public string ModifiedById { get; set; }
            public string ModifiedByName { get; set; }
            public int ModifiedByIid { get; set; }
        }
    }
}
