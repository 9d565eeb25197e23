/*
 * Reads single software lookup records by id and switches a software purchase between active and
 * inactive. Each getter selects an id and a name aliased to the target type's properties and
 * returns QuerySingleOrDefaultAsync. That yields null when no row matches and throws when more
 * than one row does. SetActiveStatus runs an update and then a separate read of the stored flag.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models.Filters;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement {
    /// <summary>
    /// IActivatable is met through SetActiveStatus, which works on InvSWPurchases rows.
    /// </summary>
    public class AssetSoftwareRepository : DapperRepository, IAssetSoftwareRepository, IActivatable {
        public AssetSoftwareRepository(IDbConnection connection, ILogger<AssetSoftwareRepository> logger) : base(connection, logger){
        }

        public Task<SoftwareCompany> GetSoftwareCompany(int id) {
            var sqlResult = Compile(new Query("InvSWCompanies").Select(new[] { "InvSwCompanyID AS Id", "InvSWCompany as Name" })
                .Where("InvSWCompanyID", id));

            return _connection.QuerySingleOrDefaultAsync<SoftwareCompany>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        public Task<SoftwareLicenseType> GetLicenseType(int id) {
            var sqlResult = Compile(new Query("InvSWLicenseTypes").Select(new[] { "InvSWLicenseTypeId AS Id", "InvSWLicenseType as Name" })
                .Where("InvSWLicenseTypeID", id));

            return _connection.QuerySingleOrDefaultAsync<SoftwareLicenseType>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        public Task<SoftwareTitle> GetSoftwareTitle(int id) {
            var sqlResult = Compile(new Query("InvSWMaster").Select(new[] { "InvSWMasterID AS Id", "SoftwareTitle as Name" })
                .Where("InvSWMasterID", id));

            return _connection.QuerySingleOrDefaultAsync<SoftwareTitle>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        public Task<SoftwareRegistry> GetSoftwareRegistry(int id) {
            var sqlResult = Compile(new Query("InvSWRegistryNames").Select(new[] { "InvSWRegistryID AS Id", "RegistryName as Name" })
                .Where("InvSWRegistryID", id));

            return _connection.QuerySingleOrDefaultAsync<SoftwareRegistry>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        public Task<SoftwarePurchase> GetSoftwarePurchase(int id) {
            // This is an inner join, so a purchase whose InvSWMasterID has no matching title
            // returns no row and the method yields null.
            var sqlResult = Compile(new Query("InvSWPurchases AS swp").Join("InvSWMaster AS swt", "swt.InvSWMasterID", "swp.InvSWMasterID")
                .Select(new[] { "swp.InvSWPurchasesID AS Id", "swt.SoftwareTitle as TitleName" })
                .Where("swp.InvSWPurchasesID", id));

            return _connection.QuerySingleOrDefaultAsync<SoftwarePurchase>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        /// <summary>
        /// Stores the negated value, so isActive true writes Inactive = false. It then reads 1 ^
        /// Inactive back, where a stored 0 gives 1 and therefore true. If no row has this id, the
        /// update changes nothing and the read finds no value, which Dapper turns into false.
        /// </summary>
        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId) {

            var query = new Query("InvSWPurchases").AsUpdate(new { Inactive = !isActive }).Where("InvSWPurchasesID", id);

            var updateSql = Compile(query);

            await _connection.ExecuteAsync(updateSql.Sql, updateSql.NamedBindings);

            query = new Query("InvSWPurchases").SelectRaw("1 ^ Inactive").Where("InvSWPurchasesID", id);

            var checkSql = Compile(query);

            return await _connection.ExecuteScalarAsync<bool>(checkSql.Sql, checkSql.NamedBindings);
        }
    }
}
