/*
 * Loads the ADTemplates of one AD parameter set, together with details from the row that each
 * template's ObveRelValue points to. GetAdTemplatesAsync chooses a lookup table by the requested
 * type, joins it on ObveRelValue and lets Dapper map the aliased columns onto the caller's mapping
 * type. GetAdUserPropertiesForAdParameterIdAsync does the same for user profile settings held by
 * template users.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class ActiveDirectoryMappingEntityRepository : DapperRepository, IActiveDirectoryMappingEntityRepository
    {
        public ActiveDirectoryMappingEntityRepository(IDbConnection connection, ILogger<ActiveDirectoryMappingEntityRepository> logger) : base(connection, logger) { }

        public async Task<IEnumerable<TActiveDirectoryMapping>> GetAdTemplatesAsync<TActiveDirectoryMapping>(string type, int id)
            where TActiveDirectoryMapping : ActiveDirectoryMapping
        {
            // Base Query
            var baseQuery = new Query("ADTemplates AS ad")
                .Select(new string[]
                {
                    "ad.ADParametersID AS templateADParameterId",
                    "ad.ADTemplatesID AS templateId",
                    "ad.ADGroup AS templateGroup",
                    "ad.ObveRelValue AS templateRawValue"
                })
                .Where("ad.ADParametersID", id)
                .OrderBy("ad.Type");

            // Each branch left-joins one table on ObveRelValue and restricts ad.Type. A template
            // whose referenced row is missing is still returned, with a null text value. An
            // unknown type throws before any SQL runs.
            switch (type)
            {
                case "Organization":
                    baseQuery.Select("o.OrganizationName AS templateTextValue")
                             .LeftJoin("Organizations AS o", "o.OrganizationID", "ad.ObveRelValue", "=")
                             .Where("ad.Type", type);
                    break;

                case "Location":
                    baseQuery.Select("l.LocationName AS templateTextValue")
                             .LeftJoin("Locations AS l", "l.LocationID", "ad.ObveRelValue", "=")
                             .Where("ad.Type", type);
                    break;

                case "Attribute":
                    baseQuery.Select("u.DisplayName AS templateTextValue")
                             .LeftJoin("Users AS u", "u.UserID", "ad.ObveRelValue", "=")
                             .Where("ad.Type", type);
                    break;

                case "Department":
                    baseQuery.Select("d.DepartmentName AS templateTextValue")
                             .LeftJoin("Departments AS d", "d.DepartmentID", "ad.ObveRelValue", "=")
                             .Where("ad.Type", type);
                    break;

                // TimeZone has no ADTemplates type of its own; it reads the time zone of the user
                // named by Attribute templates. For example, an Attribute template whose
                // ObveRelValue points at user U yields U's TimeZoneID and TimeZoneDlt.
                case "TimeZone":
                    baseQuery.Select(new string[]
                    {
                        "u.TimeZoneID AS timeZoneId",
                        "u.TimeZoneDlt AS doesTimeZoneHonorDaylightSavingTime"
                    })
                    .LeftJoin("Users AS u", "u.UserID", "ad.ObveRelValue", "=")
                    .Where("ad.Type", "Attribute");
                    break;

                default:
                    throw new ArgumentException($"Unsupported type: {type}");
            }

            var query = Compile(baseQuery);
            // The caller's type argument decides which aliased columns get mapped. Dapper ignores
            // any column that has no matching property.
            return await _connection.QueryAsync<TActiveDirectoryMapping>(query.Sql, query.NamedBindings);
        }

        public async Task<IEnumerable<UserPropertiesActiveDirectoryMapping>> GetAdUserPropertiesForAdParameterIdAsync(int adParametersId)
        {
            var query = Compile(
                new Query("ADTemplates AS ADT")
                    .Select(new string[]
                    {
                        "ADT.ADParametersID AS templateADParameterId",
                        "ADT.ADTemplatesID AS templateId",
                        "ADT.ADGroup AS templateGroup",
                        "ADT.ObveRelValue AS templateRawValue",
                        "U.HomePageID AS homePageId",
                        "U.RedirectTo AS redirectToUrl",
                        "U.ListFormat AS listFormat"
                    })
                    .Join("Users AS U", "U.UserID", "ADT.ObveRelValue", "=", "inner join")
                    .Where("ADT.Type", "Attribute")
                    .Where("ADT.ADParametersID", adParametersId)
                    .OrderBy("ADT.Type")
            );

            return await _connection.QueryAsync<UserPropertiesActiveDirectoryMapping>(query.Sql, query.NamedBindings);
        }
    }
}
