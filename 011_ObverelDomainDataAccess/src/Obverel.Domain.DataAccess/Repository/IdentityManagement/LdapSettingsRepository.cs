/*
 * Reads, updates and deletes LDAP connection settings stored in the ADParameters table. Search
 * builds a filtered SqlKata query, adds paging and sorting through _sortMappings, and maps each
 * row through Transform. Get reuses Search and takes the first item. Update writes every editable
 * column for one id, while Delete goes through CompileDeleteForAdminAuditing with the key column
 * name and the initiating user.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class LdapSettingsRepository(IDbConnection connection, ILogger<DapperRepository> logger) : DapperRepository(connection, logger), ILdapSettingsRepository
    {
        /// <summary>
        /// Translates each sort option to its SQL column. ModifiedBy sorts by the joined user's id.
        /// </summary>
        private static readonly IDictionary<LdapSettingsSortOptions, string> _sortMappings = new Dictionary<LdapSettingsSortOptions, string>
        {
            { LdapSettingsSortOptions.Id, "a.ADParametersID" },
            { LdapSettingsSortOptions.IsActive, "a.Active" },
            { LdapSettingsSortOptions.ModifiedBy, "modified.UserId" }
        };

        /// <summary>
        /// The task from QueryPagedResourceAsync is returned directly, not awaited.
        /// </summary>
        public Task<Paged<LdapSettings>> Search(LdapSettingsFilter filter)
        {
            return _connection.QueryPagedResourceAsync<PagedLdapSettings, LdapSettings>(
                Compile(GetBaseQuery(filter).AddPaging(filter, _sortMappings)),
                Transform);
        }

        /// <summary>
        /// Which row counts as first depends on the sorting and paging carried by the filter.
        /// </summary>
        public async Task<LdapSettings> Get(LdapSettingsFilter filter)
        {
            var result = await Search(filter);

            // This will either return the first/default LDAP settings available or null if none are found
            return result.Items.FirstOrDefault();
        }

        /// <summary>
        /// Every listed column is overwritten, so a null property on ldapSettings writes null. The
        /// row count from ExecuteAsync is discarded, so an id that matches no row updates nothing
        /// and raises no error.
        /// </summary>
        public async Task Update(LdapSettings ldapSettings, string initiatingUserId)
        {
            var compiled = Compile(new SqlKata.Query("ADParameters")
                .AsUpdate(new
                {
                    ldapSettings.Server,
                    ldapSettings.Domain,
                    ldapSettings.AdminId,
                    ldapSettings.UserId,
                    ldapSettings.SearchOrder,
                    ldapSettings.UseSsl,
                    ldapSettings.SslPort,
                    ldapSettings.GcsslPort,
                    ldapSettings.PasswordId,
                    Active = ldapSettings.IsActive,
                    ModifiedBy = initiatingUserId
                })
                .Where("ADParametersID", ldapSettings.Id));

            await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
        }

        /// <summary>
        /// The base helper receives the key column name "ADParametersID" and the initiating user id
        /// along with the delete query.
        /// </summary>
        public Task Delete(int id, string initiatingUserId)
        {
            var compiled = CompileDeleteForAdminAuditing(
                new SqlKata.Query("ADParameters")
                    .AsDelete()
                    .Where("ADParametersID", id),
                "ADParametersID",
                initiatingUserId);

            return _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
        }

        /// <summary>
        /// TRY_CONVERT yields NULL for a port value that cannot be read as an INT, and a missing
        /// SearchOrder is reported as 1. The SslPort, GcsslPort and SearchOrder filters compare
        /// against the raw columns, not these converted values.
        /// </summary>
        private static SqlKata.Query GetBaseQuery(LdapSettingsFilter filter)
        {
            return new SqlKata.Query("ADParameters AS a")
                .Select("a.{ADParametersID AS Id, Server, Domain, AdminId, UserId, UseSsl, PasswordId, Active AS IsActive}")
                .SelectRaw("TRY_CONVERT(INT, a.SslPort) AS SslPort")
                .SelectRaw("TRY_CONVERT(INT, a.GcsslPort) AS GcsslPort")
                .SelectRaw("ISNULL(a.SearchOrder, 1) AS SearchOrder")
                .LeftJoin("Users AS modified", "modified.UserId", "a.ModifiedBy", "=")
                .ReferencedEntitySelect("modified", "DisplayName", "UserId", "UserNbr", "ModifiedBy")
                .DefaultIntFilter(filter.Id, "a.ADParametersID")
                .DefaultStringFilter(filter.Server, "a.Server")
                .DefaultStringFilter(filter.Domain, "a.Domain")
                .DefaultStringFilter(filter.AdminId, "a.AdminId")
                .DefaultStringFilter(filter.UserId, "a.UserId")
                .DefaultFloatFilter(filter.SearchOrder, "a.SearchOrder")
                .DefaultBooleanFilter(filter.UseSsl, "a.UseSsl")
                .DefaultIntFilter(filter.SslPort, "a.SslPort")
                .DefaultIntFilter(filter.GcsslPort, "a.GcsslPort")
                .DefaultGuidFilter(filter.PasswordId, "a.PasswordId")
                .AddReferencedEntityStringFilter(
                    filter.ModifiedBy,
                    "modified.UserId",
                    "modified.UserNbr",
                    "modified.DisplayName",
                    LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
                .DefaultBooleanFilter(filter.IsActive, "a.Active");
        }

        /// <summary>
        /// An Id of 0 means the row carried no settings id, so null is returned in place of a
        /// settings object.
        /// </summary>
        private static LdapSettings Transform(PagedLdapSettings settings)
        {
            if (settings.Id == 0)
            {
                return null;
            }

            // Folds the three flat ModifiedBy* columns into one referenced-entity object. The same
            // row instance is then returned as the LdapSettings result.
            settings.ModifiedBy = new()
            {
                Id = settings.ModifiedById,
                Name = settings.ModifiedByName,
                Iid = settings.ModifiedByIid
            };

            return settings;
        }

        /// <summary>
        /// Extends LdapSettings with TotalItems for IPagedSql and the joined user's flat columns,
        /// which Transform consumes.
        /// </summary>
        private class PagedLdapSettings : LdapSettings, IPagedSql
        {
            public int TotalItems { get; set; }
            public string ModifiedById { get; set; }
            public string ModifiedByName { get; set; }
            public int ModifiedByIid { get; set; }
        }
    }
}
