/*
 * Reads and writes ADTemplates rows, each tying an Active Directory group or OU to a value of some
 * Type within one AD parameter set. Search compiles a filtered, paged SqlKata query and lets the
 * paged Dapper helper pass each row through Transform. GetAllObveRelToADMappings builds on Search
 * to index the mappings by group and then by Type. Insert, Update and Delete each compile a single
 * statement, run it on the shared connection and record the initiating user.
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
    public class ActiveDirectoryImportMappingRepository : DapperRepository, IActiveDirectoryImportMappingRepository
    {
        public ActiveDirectoryImportMappingRepository(IDbConnection connection, ILogger<ActiveDirectoryImportMappingRepository> logger) : base(connection, logger) { }

        public async Task<Paged<ViewActiveDirectoryImportMapping>> Search(ActiveDirectoryImportMappingFilter filter) => await _connection.QueryPagedResourceAsync<PagedActiveDirectoryImportMappings, ViewActiveDirectoryImportMapping>(
            Compile(GetBaseQuery(filter).AddPaging(filter, _sortMappings)),
            Transform
        );

        /// <summary>
        /// The left join keeps templates whose ModifiedBy matches no user. The ModifiedBy filter
        /// text goes through the HTML encoder and is applied to the user's ID, number and
        /// display-name columns.
        /// </summary>
        private static Query GetBaseQuery(ActiveDirectoryImportMappingFilter filter) => new Query("ADTemplates AS t")
            .Select("t.{ ADTemplatesID, ADGroup, Type, ObveRelValue, ADParametersID, DistinguishedName }")
            .DefaultIntFilter(filter.ADTemplatesID, "t.ADTemplatesID")
            .DefaultStringFilter(filter.ADGroup, "t.ADGroup")
            .DefaultStringFilter(filter.Type, "t.Type")
            .DefaultStringFilter(filter.ObveRelValue, "t.ObveRelValue")
            .DefaultIntFilter(filter.ADParametersID, "t.ADParametersID")
            .DefaultStringFilter(filter.DistinguishedName, "t.DistinguishedName")
            .LeftJoin("Users AS modified", "modified.UserID", "t.ModifiedBy", "=")
            .ReferencedEntitySelect("modified", "DisplayName", "UserID", "UserNbr", "ModifiedBy")
            .AddReferencedEntityStringFilter(filter.ModifiedBy, "modified.UserID", "modified.UserNbr", "modified.DisplayName", HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode);

        private static ViewActiveDirectoryImportMapping Transform(PagedActiveDirectoryImportMappings mapping)
        {
            // An ADTemplatesID of 0 makes Transform return null instead of a mapping.
            if (mapping.ADTemplatesID == 0) return null;

            // Folds the three flat modified-by columns into one ReferencedEntityStringId, then
            // returns the row as the view type.
            mapping.ModifiedBy = new ReferencedEntityStringId
            {
                Id = mapping.ModifiedById,
                Name = mapping.ModifiedByName,
                Iid = mapping.ModifiedByIid
            };

            return mapping;
        }

        /// <summary>
        /// Groups the parameter set's templates by DistinguishedName and then by Type, blocking on
        /// Search through Result. Example: two rows with an empty DistinguishedName, ADGroup
        /// "Sales" and Types "Location" and "Department" give mappings["Sales"] holding both keys.
        /// A second "Location" row for "Sales" throws.
        /// </summary>
        public Dictionary<string, Dictionary<string, ViewActiveDirectoryImportMapping>> GetAllObveRelToADMappings(int adParameterID)
        {
            var mappings = new Dictionary<string, Dictionary<string, ViewActiveDirectoryImportMapping>>();

            Search(new ActiveDirectoryImportMappingFilter() { ADParametersID = adParameterID }).Result.Items.ToList().ForEach(mapping =>
            {
                // The fallback to ADGroup is written into the returned mapping itself. If both
                // values are null, ContainsKey throws ArgumentNullException.
                if (string.IsNullOrEmpty(mapping.DistinguishedName))
                {
                    mapping.DistinguishedName = mapping.ADGroup;
                }
                if (!mappings.ContainsKey(mapping.DistinguishedName))
                {
                    mappings.Add(mapping.DistinguishedName, new Dictionary<string, ViewActiveDirectoryImportMapping>());
                }

                // Each group may hold only one mapping per Type. A repeat aborts the whole build
                // rather than keeping either row.
                if (mappings[mapping.DistinguishedName].ContainsKey(mapping.Type))
                {
                    throw new Exception("Duplicate Key Exception: You may not have more than 1 template mapping of the same type for a single Active Directory Group or OU.");
                }
                mappings[mapping.DistinguishedName].Add(mapping.Type, mapping);
            });

            return mappings;
        }

        public async Task Insert(ActiveDirectoryImportMapping mapping, string initiatingUserId)
        {
            var query = Compile(new Query("ADTemplates").AsInsert(new { mapping.ADGroup, mapping.Type, mapping.ObveRelValue, mapping.ADParametersID, mapping.DistinguishedName, ModifiedBy = initiatingUserId }));
            await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
        }

        public async Task Update(ActiveDirectoryImportMapping mapping, string initiatingUserId)
        {
            // Overwrites every editable column, including ModifiedBy, on the row with the given
            // ADTemplatesID. An unknown ID updates no rows.
            var query = Compile(new Query("ADTemplates").AsUpdate(new { mapping.ADGroup, mapping.Type, mapping.ObveRelValue, mapping.ADParametersID, mapping.DistinguishedName, ModifiedBy = initiatingUserId }).Where("ADTemplatesID", mapping.ADTemplatesID));
            await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
        }

        public Task Delete(int id, string initiatingUserId)
        {
            // The delete is compiled through the auditing helper, which receives the key column
            // and the initiating user. The task is returned without being awaited.
            var query = CompileDeleteForAdminAuditing(new Query("ADTemplates").AsDelete().Where("ADTemplatesID", id), "ADTemplatesID", initiatingUserId);
            return _connection.ExecuteAsync(query.Sql, query.NamedBindings);
        }

        /// <summary>
        /// Only ModifiedByDescending has an explicit column here, which is the joined user's ID.
        /// </summary>
        private static readonly IDictionary<ActiveDirectoryImportMappingSortOptions, string> _sortMappings = new Dictionary<ActiveDirectoryImportMappingSortOptions, string>() { [ActiveDirectoryImportMappingSortOptions.ModifiedByDescending] = "modified.UserID", };

        /// <summary>
        /// Row type for paged reads. TotalItems satisfies IPagedSql, and the flat ModifiedBy*
        /// properties hold the joined user's columns until Transform combines them.
        /// </summary>
        private class PagedActiveDirectoryImportMappings : ViewActiveDirectoryImportMapping, IPagedSql
        {
            public int TotalItems { get; set; }
            public string ModifiedById { get; set; }
            public string ModifiedByName { get; set; }
            public int ModifiedByIid { get; set; }
        }
    }
}
