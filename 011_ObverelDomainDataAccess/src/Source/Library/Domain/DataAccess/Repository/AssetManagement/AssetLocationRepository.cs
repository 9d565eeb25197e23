/*
 * Searches asset locations one page at a time. Search starts from a query that joins InvLocations
 * to Users twice, once for the creator and once for the modifier. AddAdvancedFilter then applies
 * AddSimpleFilters to the request's filter, paging is added, and the compiled SQL runs through
 * QueryPagedResourceAsync. That call maps each row with AssetLocationDecodeTransform, which
 * decodes the stored location name.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Assets;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Locations;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement
{
    public class AssetLocationRepository : DapperRepository, IAssetLocationRepository
    {
        public AssetLocationRepository(IDbConnection connection, ILogger<AssetLocationRepository> logger) : base(connection, logger)
        {
        }

        public async Task<Paged<ViewAssetLocation>> Search(RootAssetLocationFilter rootFilter)
        {
            var query = GetBaseQuery()
                .AddAdvancedFilter(rootFilter.Filter, AddSimpleFilters)
                .AddPaging(rootFilter);
            SqlResult compiled = Compile(query);
            return await _connection.QueryPagedResourceAsync<PagedQueriedAssetLocations, ViewAssetLocation>(compiled, AssetLocationDecodeTransform);
        }

        /// <summary>
        /// Row type for the paged query: the location columns plus the TotalItems value that
        /// IPagedSql requires.
        /// </summary>
        class PagedQueriedAssetLocations : QueriedAssetLocation, IPagedSql
        {
            public int TotalItems { get; set; }
        }

        private static ViewAssetLocation AssetLocationDecodeTransform(QueriedAssetLocation encodedAssetLocation)
        {
            // An Id of 0 yields null rather than a view with empty fields.
            if (encodedAssetLocation.Id == 0)
            {
                return null;
            }

            // Iid and Id both take the location key. The creator and modifier become
            // ReferencedEntity objects only when their user id column is non-empty; otherwise the
            // reference is null.
            var decodedAssetLocation = new ViewAssetLocation
            {
                Iid = encodedAssetLocation.Id,
                Id = encodedAssetLocation.Id,
                Name = LegacyEncoding.StrangeEncoderForAssetLocationName.Decode(encodedAssetLocation.Name),
                CreatedByUser = string.IsNullOrEmpty(encodedAssetLocation.CreatedById)
                ? null
                : new ReferencedEntity<string, int>
                {
                    Iid = encodedAssetLocation.CreatedByIid,
                    Id = encodedAssetLocation.CreatedById,
                    Name = encodedAssetLocation.CreatedByName
                },
                CreatedDate = encodedAssetLocation.CreatedDate,
                ModifiedByUser = string.IsNullOrEmpty(encodedAssetLocation.ModifiedById)
                ? null
                : new ReferencedEntity<string, int>
                {
                    Iid = encodedAssetLocation.ModifiedByIid,
                    Id = encodedAssetLocation.ModifiedById,
                    Name = encodedAssetLocation.ModifiedByName
                },
                ModifiedDate = encodedAssetLocation.ModifiedDate
            };
            return decodedAssetLocation;
        }

        /// <summary>
        /// Iid and Id both filter the same InvLocationID column. The name filter is given the
        /// encoder whose Decode is applied to results, so search text and stored names use one
        /// encoding.
        /// </summary>
        private static Query AddSimpleFilters(Query query, AssetLocationFilter filter)
        {
            // The aliases cu and mu refer to the joins in GetBaseQuery, so renaming a join alias
            // there breaks these filters.
            return query
                .DefaultIntFilter(filter.Iid, "l.InvLocationID")
                .DefaultIntFilter(filter.Id, "l.InvLocationID")
                .DefaultStringFilter(filter.Name, "l.Location", LegacyEncoding.StrangeEncoderForAssetLocationName.Encode)
                .AddReferencedEntityStringFilter(filter.CreatedByUser, "l.CreatedBy", "cu.UserNbr", "cu.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
                .DefaultDateFilter(filter.CreatedDate, "l.CreatedDate")
                .AddReferencedEntityStringFilter(filter.ModifiedByUser, "l.ModifiedBy", "mu.UserNbr", "mu.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode, filter.IsOr)
                .DefaultDateFilter(filter.ModifiedDate, "l.ModifiedDate");
        }

        private static Query GetBaseQuery()
        {
            // SqlKata expands the l.{...} syntax into several columns with the l prefix. The AS
            // aliases match QueriedAssetLocation property names so Dapper can map them. Left joins
            // keep locations whose creator or modifier has no Users row, leaving those user
            // columns null.
            return new Query("InvLocations AS l")
                .Select("l.{InvLocationID AS Id, Location AS Name, CreatedBy AS CreatedById, CreatedDate, ModifiedBy AS ModifiedById, ModifiedDate}")
                .Select("cu.{UserNbr AS CreatedByIid, DisplayName AS CreatedByName}")
                .Select("mu.{UserNbr AS ModifiedByIid, DisplayName AS ModifiedByName}")
                .LeftJoin("Users AS cu", "cu.UserID", "l.CreatedBy", "=")
                .LeftJoin("Users AS mu", "mu.UserID", "l.ModifiedBy", "=");
        }
    }
}
