/*
 * Runs paged searches over the table that maps Active Directory properties to user-defined fields.
 * Search builds a filtered base query and lets AddPaging apply paging and sorting from the filter,
 * choosing sort columns through _sortMappings. QueryPagedResourceAsync then reads each row into
 * the private PagedActiveDirectoryUserMappings type and passes it through Transform. The
 * ModifiedBy filter text is HTML-encoded before it is compared, and PropertyName is decoded on the
 * way out, so both sides use the same stored encoding.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class ActiveDirectoryUserMappingRepository(IDbConnection connection, ILogger<ActiveDirectoryUserMappingRepository> logger)
        : DapperRepository(connection, logger), IActiveDirectoryUserMappingRepository
    {
        /// <summary>
        /// Maps each sort option to the SQL column it orders by. An option missing from this map
        /// has no column here.
        /// </summary>
        private static readonly IDictionary<ActiveDirectoryUserMappingSortOptions, string> _sortMappings = new Dictionary<ActiveDirectoryUserMappingSortOptions, string>
        {
            { ActiveDirectoryUserMappingSortOptions.UserDefinedFieldName, "a.UDF" },
            { ActiveDirectoryUserMappingSortOptions.ModifiedBy, "modified.UserId" }
        };

        /// <summary>
        /// Compile runs after paging is added, so the paging and sorting clauses become part of the
        /// same SQL and bindings.
        /// </summary>
        public async Task<Paged<ViewActiveDirectoryUserMapping>> Search(ActiveDirectoryUserMappingFilter filter)
        {
            return await _connection.QueryPagedResourceAsync<PagedActiveDirectoryUserMappings, ViewActiveDirectoryUserMapping>(Compile(GetBaseQuery(filter).AddPaging(filter, _sortMappings)), Transform);
        }

        /// <summary>
        /// The "a.{ PropertyName, UDF AS UserDefinedFieldId }" form is SqlKata shorthand for
        /// selecting a.PropertyName and a.UDF under the alias UserDefinedFieldId. The left join
        /// keeps mappings whose ModifiedBy user no longer exists.
        /// </summary>
        private static SqlKata.Query GetBaseQuery(ActiveDirectoryUserMappingFilter filter)
        {
            return new SqlKata.Query("ADUserMappings AS a")
                .Select("a.{ PropertyName, UDF AS UserDefinedFieldId }")
                .LeftJoin("Users AS modified", "modified.UserId", "a.ModifiedBy", "=")
                .ReferencedEntitySelect("modified", "DisplayName", "UserID", "UserNbr", "ModifiedBy")
                .DefaultStringFilter(filter.PropertyName, "a.PropertyName")
                .AddReferencedEntityStringFilter(
                    filter.ModifiedBy,
                    "modified.UserId",
                    "modified.UserNbr",
                    "modified.DisplayName",
                    LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
                .DefaultIntFilter(filter.UserDefinedFieldId, "a.UDF");
        }

        /// <summary>
        /// Rows with a null, empty or whitespace PropertyName yield null instead of a view.
        /// Otherwise the flat ModifiedById, ModifiedByName and ModifiedByIid columns are folded
        /// into one ReferencedEntityStringId.
        /// </summary>
        private static ViewActiveDirectoryUserMapping Transform(PagedActiveDirectoryUserMappings mapping)
        {
            if (string.IsNullOrWhiteSpace(mapping.PropertyName))
                return null;

            return new ViewActiveDirectoryUserMapping
            {
                PropertyName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(mapping.PropertyName),
                UserDefinedFieldId = mapping.UserDefinedFieldId,
                ModifiedBy = new ReferencedEntityStringId
                {
                    Id = mapping.ModifiedById,
                    Name = mapping.ModifiedByName,
                    Iid = mapping.ModifiedByIid
                }
            };
        }

        /// <summary>
        /// Carries the flat columns of one result row. TotalItems satisfies IPagedSql, and the
        /// ModifiedBy* properties hold the joined user's columns until Transform nests them.
        /// </summary>
        private class PagedActiveDirectoryUserMappings : ViewActiveDirectoryUserMapping, IPagedSql
        {
            public int TotalItems { get; set; }
            public string ModifiedById { get; set; }
            public string ModifiedByName { get; set; }
            public int ModifiedByIid { get; set; }
        }
    }
}
