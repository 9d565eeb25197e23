/*
 * Stores and reads locations in the Locations table, using Dapper to run the SQL that SqlKata
 * queries are compiled into. Search builds a base select, adds filter and paging clauses, compiles
 * the query and reads one page along with a total count through PagedLocation. ExistsAsync and
 * CanViewLocation reuse Search. Names are written encoded with
 * LegacyEncoding.StringAsDoubledApostropheHtml and decoded on every read, so name filters encode
 * their input before comparing. The definitions of the location user-defined fields come from the
 * Parameters table rather than the Locations table.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class LocationsRepository : DapperRepository, ILocationsRepository
    {
        /// <summary>
        /// Suffixes for the Parameters rows that switch on and label each location UDF; the
        /// position plus one becomes the UdfDefinition Id, so "LocUDef2" gives Id 2.
        /// </summary>
        private static readonly string[] _udfParameterNames = { "LocUDef1", "LocUDef2", "LocUDef3" };

        public LocationsRepository(IDbConnection connection, ILogger<LocationsRepository> logger)
            : base(connection, logger)
        {
        }

        public async Task<Paged<ViewLocation>> Search(LocationFilter filter)
        {
            // Filters are added before paging, so the total count and the page both reflect the
            // filtered set.
            var query = AddFiltering(GetBaseQuery(), filter).AddPaging(filter);
            var result = Compile(query);

            // PagedLocation adds TotalItems to each row so the helper can read the count, and
            // Decode turns each row into the ViewLocation that is returned.
            var recordsWithCount = await _connection.QueryPagedResourceAsync<PagedLocation, ViewLocation>(result, Decode);
            return new Paged<ViewLocation>(recordsWithCount.TotalItems, recordsWithCount.Items);
        }

        /// <summary>
        /// Runs the full paged search and only checks its count, so any filter that Search accepts
        /// works here.
        /// </summary>
        public async Task<bool> ExistsAsync(LocationFilter filter) =>
            (await Search(filter)).TotalItems > 0;

        public async Task<IEnumerable<ViewLocation>> SearchDropdown(string initiatingUserId, string? searchString)
        {
            // A lighter select of just IID, LocationID and name for dropdowns, sorted by name and
            // without paging.
            var query = new SqlKata.Query("Locations AS L")
                .Select("L.IID AS Iid", "L.LocationID AS Id", "L.LocationName AS Name")
                .When(!string.IsNullOrWhiteSpace(searchString),
                    q => q.WhereLike("L.LocationName", $"%{LegacyEncoding.StringAsDoubledApostropheHtml.Encode(searchString)}%"))
                .OrderBy("L.LocationName");

            var result = Compile(query);
            var locations = await _connection.QueryAsync<ViewLocation>(result.Sql, result.NamedBindings);
            // The decode runs lazily as the caller enumerates, and it sets DisplayName to the
            // decoded name.
            return locations.Select(l =>
            {
                l.Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(l.Name);
                l.DisplayName = l.Name;
                return l;
            });
        }

        public async Task<int> Create(CreateLocation location, string initiatingUserId)
        {
            var query = new SqlKata.Query("Locations")
                .AsInsert(ToColumns(location, "CreatedBy", initiatingUserId, "CreatedDate"), returnId: true);

            var result = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
        }

        public async Task Update(UpdateLocation location, string initiatingUserId)
        {
            var query = new SqlKata.Query("Locations")
                .AsUpdate(ToColumns(location, "ModifiedBy", initiatingUserId, "ModifiedDate"))
                .Where("IID", location.Iid);

            var result = Compile(query);
            await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
        }

        public async Task Delete(int iid, string initiatingUserId)
        {
            var result = Compile(new SqlKata.Query("Locations").Where("IID", iid).AsDelete());
            await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
        }

        public async Task<bool> CanViewLocation(int locationIid, string initiatingUserId) =>
            await ExistsAsync(new LocationFilter { Iid = locationIid });

        public async Task<IEnumerable<UdfDefinition>> GetUdfDefinitions()
        {
            // Builds six names, UseLocUDef1 to UseLocUDef3 and LabelLocUDef1 to LabelLocUDef3, and
            // loads them all in one query. Dapper expands the IN @Ids list.
            var parameterNames = _udfParameterNames.Select(n => $"Use{n}").Union(_udfParameterNames.Select(n => $"Label{n}"));
            var parameters = (await _connection.QueryAsync<Parameter>(
                "SELECT Parameter AS Name, ParameterValue AS Value FROM Parameters WHERE Parameter IN @Ids",
                new { Ids = parameterNames })).ToDictionary(p => p.Name, p => p.Value);

            return _udfParameterNames
                .Select((name, index) => new { name, id = index + 1 })
                .Where(u => parameters.TryGetValue($"Use{u.name}", out var use) && (use == "True" || use == "1"))
                .Select(u => new UdfDefinition
                {
                    Id = u.id,
                    DisplayName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(parameters.GetValueOrDefault($"Label{u.name}") ?? u.name),
                    Type = UdfType.Text
                })
                .ToList();
        }

        /// <summary>
        /// byColumn and dateColumn let the same column map stamp CreatedBy/CreatedDate on insert
        /// and ModifiedBy/ModifiedDate on update. Only the name is encoded, and the date is the
        /// server's local time.
        /// </summary>
        private static Dictionary<string, object?> ToColumns(CreateLocation location, string byColumn, string initiatingUserId, string dateColumn) =>
            new()
            {
                ["LocationID"] = location.Id,
                ["LocationName"] = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(location.Name),
                ["LocationAddress1"] = location.Address1,
                ["LocationAddress2"] = location.Address2,
                ["LocationCity"] = location.City,
                ["LocationState"] = location.State,
                ["LocationZip"] = location.Zip,
                ["LocationCountry"] = location.Country,
                ["LocationPhone"] = location.Phone,
                ["LocationPhone2"] = location.Phone2,
                ["LocationFax"] = location.Fax,
                ["LocationEmail"] = location.Email,
                ["LocationContactPerson"] = location.ContactPerson,
                ["RegionID"] = location.RegionId,
                ["UserDef1"] = location.Udf1,
                ["UserDef2"] = location.Udf2,
                ["UserDef3"] = location.Udf3,
                ["OrganizationID"] = location.OrganizationId,
                [byColumn] = initiatingUserId,
                [dateColumn] = DateTime.Now
            };

        /// <summary>
        /// Each filter field goes to its helper together with the aliased column it targets. The L.
        /// prefix must match the "Locations AS L" alias in GetBaseQuery. The name filter value is
        /// encoded first so it compares against stored names.
        /// </summary>
        private static SqlKata.Query AddFiltering(SqlKata.Query query, LocationFilter filter) =>
            query
                .DefaultIntFilter(filter.Iid, "L.IID")
                .DefaultStringFilter(filter.Id, "L.LocationID")
                .DefaultStringFilter(filter.Name, "L.LocationName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.Address1, "L.LocationAddress1")
                .DefaultStringFilter(filter.Address2, "L.LocationAddress2")
                .DefaultStringFilter(filter.City, "L.LocationCity")
                .DefaultStringFilter(filter.State, "L.LocationState")
                .DefaultStringFilter(filter.Zip, "L.LocationZip")
                .DefaultStringFilter(filter.Country, "L.LocationCountry")
                .DefaultStringFilter(filter.Phone, "L.LocationPhone")
                .DefaultStringFilter(filter.Phone2, "L.LocationPhone2")
                .DefaultStringFilter(filter.Fax, "L.LocationFax")
                .DefaultStringFilter(filter.Email, "L.LocationEmail")
                .DefaultStringFilter(filter.ContactPerson, "L.LocationContactPerson")
                .DefaultIntFilter(filter.RegionId, "L.RegionID")
                .DefaultIntFilter(filter.OrganizationId, "L.OrganizationID")
                .DefaultDateFilter(filter.CreatedDate, "L.CreatedDate")
                .DefaultDateFilter(filter.ModifiedDate, "L.ModifiedDate")
                .WithCreatedByFilter(filter.CreatedByUserNumber)
                .WithModifiedByFilter(filter.ModifiedByUserNumber);

        /// <summary>
        /// The aliases match ViewLocation property names so that Dapper can map the columns. The
        /// audit columns already have matching names and so keep them.
        /// </summary>
        private static SqlKata.Query GetBaseQuery() =>
            new SqlKata.Query("Locations AS L")
                .Select("L.IID AS Iid", "L.LocationID AS Id", "L.LocationName AS Name", "L.LocationAddress1 AS Address1",
                    "L.LocationAddress2 AS Address2", "L.LocationCity AS City", "L.LocationState AS State", "L.LocationZip AS Zip",
                    "L.LocationCountry AS Country", "L.LocationPhone AS Phone", "L.LocationPhone2 AS Phone2", "L.LocationFax AS Fax",
                    "L.LocationEmail AS Email", "L.LocationContactPerson AS ContactPerson", "L.RegionID AS RegionId",
                    "L.OrganizationID AS OrganizationId", "L.UserDef1 AS Udf1", "L.UserDef2 AS Udf2", "L.UserDef3 AS Udf3",
                    "L.CreatedBy", "L.CreatedDate", "L.ModifiedBy", "L.ModifiedDate")
                .WithCreatedByUserNumber("L.CreatedBy", "CreatedByUserNumber")
                .WithModifiedByUserNumber("L.ModifiedBy", "ModifiedByUserNumber");

        /// <summary>
        /// Rows whose Iid is below 1, such as 0, produce null instead of a location. Every other
        /// row gets its name decoded and DisplayName set to that decoded name.
        /// </summary>
        private static ViewLocation? Decode(PagedLocation location)
        {
            if (location.Iid < 1)
            {
                return null;
            }

            location.Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(location.Name);
            location.DisplayName = location.Name;
            return location;
        }

        private sealed class Parameter
        {
            /// <summary>
            /// Non-nullable because it comes from the Parameter column and serves as the dictionary
            /// key in GetUdfDefinitions.
            /// </summary>
            public string Name { get; set; } = null!;
            public string? Value { get; set; }
        }

        /// <summary>
        /// Adds the TotalItems column that IPagedSql exposes, so each row of a paged result can
        /// carry the total count.
        /// </summary>
        private sealed class PagedLocation : ViewLocation, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
