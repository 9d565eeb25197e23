/*
 * Resolves single lookup values by integer key: asset types, user-defined type lists, locations,
 * manufacturers, operating systems, software approval statuses, vendors and asset statuses. Each
 * method selects the key as Id and the display column as Name (Label for type lists) from one
 * table. It maps the row with QuerySingleOrDefaultAsync, so an unknown id yields the default value
 * and a duplicate key throws.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Threading.Tasks;
using OperatingSystem = Obverel.Domain.DataAccess.Models.AssetManagement.OperatingSystem;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement
{
    public class AssetLookupsRepository : DapperRepository, IAssetLookupsRepository
    {
        public AssetLookupsRepository(IDbConnection connection, ILogger<AssetLookupsRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// The method is not async and returns Dapper's task directly, so an exception from Compile
        /// reaches the caller at once instead of inside the task.
        /// </summary>
        public Task<AssetType> GetAssetType(int id)
        {
            SqlResult query = Compile(new Query("InvAssetTypes")
                .Select("InvAssetTypeID AS Id", "TypeName as Name")
                .Where("InvAssetTypeID", id));

            // The id is sent as a named binding, not concatenated into the SQL text.
            return _connection.QuerySingleOrDefaultAsync<AssetType>(query.Sql, query.NamedBindings);
        }

        public Task<AssetTypeValueList> GetAssetTypeValueList(int id)
        {
            // Label keeps its column name, so Dapper fills a Label property rather than Name.
            SqlResult query = Compile(new Query("InvAssetTypes_UserDefLists")
                .Select("InvAssetTypes_UserDefListID AS Id", "Label")
                .Where("InvAssetTypes_UserDefListID", id));

            return _connection.QuerySingleOrDefaultAsync<AssetTypeValueList>(query.Sql, query.NamedBindings);
        }

        public Task<AssetLocation> GetAssetLocation(int id)
        {
            // The Location column is returned as stored, without the decoding that
            // AssetLocationRepository applies to location names.
            SqlResult query = Compile(new Query("InvLocations")
                .Select("InvLocationID AS Id", "Location AS Name")
                .Where("InvLocationID", id));

            return _connection.QuerySingleOrDefaultAsync<AssetLocation>(query.Sql, query.NamedBindings);
        }
        public Task<Manufacturer> GetManufacturer(int id)
        {
            SqlResult query = Compile(new Query("InvManufacturers")
                .Select("InvManufacturerID AS Id", "InvManufacturer AS Name")
                .Where("InvManufacturerID", id));

            return _connection.QuerySingleOrDefaultAsync<Manufacturer>(query.Sql, query.NamedBindings);
        }

        public Task<OperatingSystem> GetOperatingSystem(int id)
        {
            // OperatingSystem here is the alias to the domain model declared among the usings, not
            // the System type.
            SqlResult query = Compile(new Query("InvOperatingSystems")
                .Select("InvOpSysID AS Id", "InvOpSys AS Name")
                .Where("InvOpSysID", id));

            return _connection.QuerySingleOrDefaultAsync<OperatingSystem>(query.Sql, query.NamedBindings);
        }

        public Task<ApprovalStatus> GetApprovalStatus(int id)
        {
            SqlResult query = Compile(new Query("InvSWApprovalStatuses")
                .Select("InvSWApprovalStatusID AS Id", "InvSWApprovalStatus AS Name")
                .Where("InvSWApprovalStatusID", id));

            return _connection.QuerySingleOrDefaultAsync<ApprovalStatus>(query.Sql, query.NamedBindings);
        }

        public Task<Vendor> GetVendor(int id)
        {
            SqlResult query = Compile(new Query("InvVendors")
                .Select("InvVendorID AS Id", "Vendor AS Name")
                .Where("InvVendorID", id));

            return _connection.QuerySingleOrDefaultAsync<Vendor>(query.Sql, query.NamedBindings);
        }

        public Task<AssetStatus> GetAssetStatus(int id)
        {
            SqlResult query = Compile(new Query("InvStatus")
                .Select("InvStatusID AS Id", "InvStatus AS Name")
                .Where("InvStatusID", id));

            return _connection.QuerySingleOrDefaultAsync<AssetStatus>(query.Sql, query.NamedBindings);
        }
    }
}
