/*
 * Backs asset-management pickers and lookups. Four search methods wrap the caller's text in %
 * wildcards and run fixed SQL whose row cap comes from the ASListSize parameter, returning Value
 * and DisplayText pairs as ComboBoxItem objects. Two lookups instead build SqlKata queries that
 * select only an id and a name by key, compile them through the base class, and map the single row
 * onto Asset.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.Models.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository;

public class AssetManagementRepository : DapperRepository, IAssetManagementRepository
{
    /// <summary>
    /// Operating systems come from their lookup table, ordered by DisplayOrder and then by name;
    /// the row cap is read from Parameters on every call, so a changed ASListSize applies to the
    /// next search.
    /// </summary>
    private const string _sqlToSearchOperatingSystemsForComboBox = @"
            DECLARE @PageListSize INT;
            SELECT @PageListSize = CAST(ParameterValue AS INT) FROM Parameters WHERE Parameter = 'ASListSize';
            SELECT TOP (@PageListSize) [InvOpSysID] AS [Value], [InvOpSys] AS [DisplayText]
                FROM [InvOperatingSystems]
                WHERE [InvOpSys] LIKE @SearchText
                ORDER BY [DisplayOrder], [InvOpSys];
        ";

    /// <summary>
    /// Audited values are free text on InvItemsPC rows, so DISTINCT collapses duplicates and null
    /// or empty strings are excluded; the same text serves as both Value and DisplayText.
    /// </summary>
    private const string _sqlToSearchAuditedOperatingSystemsForComboBox = @"
            DECLARE @PageListSize INT;
            SELECT @PageListSize = CAST(ParameterValue AS INT) FROM Parameters WHERE Parameter = 'ASListSize';
            SELECT DISTINCT TOP (@PageListSize) [OperatingSystemAudited] AS [Value], [OperatingSystemAudited] AS [DisplayText]
                FROM [InvItemsPC]
                WHERE [OperatingSystemAudited] IS NOT NULL
                      AND [OperatingSystemAudited] <> ''
                      AND [OperatingSystemAudited] LIKE @SearchText
                ORDER BY [OperatingSystemAudited];
        ";

    /// <summary>
    /// Same shape as the audited operating-system search, applied to the BrowserName column.
    /// </summary>
    private const string _sqlToSearchBrowsersForComboBox = @"
            DECLARE @PageListSize INT;
            SELECT @PageListSize = CAST(ParameterValue AS INT) FROM Parameters WHERE Parameter = 'ASListSize';
            SELECT DISTINCT TOP (@PageListSize) [BrowserName] AS [Value], [BrowserName] AS [DisplayText]
                FROM [InvItemsPC]
                WHERE [BrowserName] IS NOT NULL
                      AND [BrowserName] <> ''
                      AND [BrowserName] LIKE @SearchText
                ORDER BY [BrowserName];
        ";

    /// <summary>
    /// Same shape again, over the MailClient column.
    /// </summary>
    private const string _sqlToSearchMailClientsForComboBox = @"
            DECLARE @PageListSize INT;
            SELECT @PageListSize = CAST(ParameterValue AS INT) FROM Parameters WHERE Parameter = 'ASListSize';
            SELECT DISTINCT TOP (@PageListSize) [MailClient] AS [Value], [MailClient] AS [DisplayText]
                FROM [InvItemsPC]
                WHERE [MailClient] IS NOT NULL
                      AND [MailClient] <> ''
                      AND [MailClient] LIKE @SearchText
                ORDER BY [MailClient];
        ";

    public AssetManagementRepository(IDbConnection connection, ILogger<AssetManagementRepository> logger) : base(connection, logger)
    {
    }

    public Task<IEnumerable<ComboBoxItem>> SearchOperatingSystemsForComboBox(string searchText)
    {
        // Null is rejected here because the concatenation below would turn it into "%%"; an empty
        // string still becomes "%%" and matches every non-null value.
        _ = searchText ?? throw new ArgumentNullException(nameof(searchText));

        // Example: "win" is sent as "%win%" and matches "Windows 10"; any % or _ the user types
        // also act as LIKE wildcards.
        return _connection.QueryAsync<ComboBoxItem>(
            _sqlToSearchOperatingSystemsForComboBox,
            new
            {
                SearchText = "%" + searchText + "%"
            }
        );
    }

    public Task<IEnumerable<ComboBoxItem>> SearchAuditedOperatingSystemsForComboBox(string searchText)
    {
        _ = searchText ?? throw new ArgumentNullException(nameof(searchText));

        return _connection.QueryAsync<ComboBoxItem>(
            _sqlToSearchAuditedOperatingSystemsForComboBox,
            new
            {
                SearchText = "%" + searchText + "%"
            }
        );
    }

    public Task<IEnumerable<ComboBoxItem>> SearchBrowsersForComboBox(string searchText)
    {
        _ = searchText ?? throw new ArgumentNullException(nameof(searchText));

        return _connection.QueryAsync<ComboBoxItem>(
            _sqlToSearchBrowsersForComboBox,
            new
            {
                SearchText = "%" + searchText + "%"
            }
        );
    }

    public Task<IEnumerable<ComboBoxItem>> SearchMailClientsForComboBox(string searchText)
    {
        _ = searchText ?? throw new ArgumentNullException(nameof(searchText));

        return _connection.QueryAsync<ComboBoxItem>(
            _sqlToSearchMailClientsForComboBox,
            new
            {
                SearchText = "%" + searchText + "%"
            }
        );
    }


    public Task<Asset> GetAsset(int id)
    {
        // Only the id and name columns are selected, aliased to Id and Name so Dapper maps them
        // onto Asset; filtering on InvItemID restricts the result to that one item.
        var query = new Query("InvItems")
            .Select(
                // Don't expose sensitive columns to the Asset object.
                //   DO NOT include User Fields here.
                "InvItemID AS Id",
                "Item AS Name"
            )
            // Always query on primary-keys.
            .Where("InvItemID", id);

        // Compile turns the SqlKata query into SQL text plus NamedBindings, which Dapper then
        // receives as parameters.
        var sql = Compile(query);

        // QuerySingleAsync throws if the id matches no row.
        return _connection.QuerySingleAsync<Asset>(
            sql.Sql,
            sql.NamedBindings
        );
    }



    public Task<Asset> GetSoftwareAsset(int id)
    {
        // Same pattern as GetAsset against the software master table, with InvSWMasterID as the
        // key and SoftwareTitle supplying the name.
        var query = new Query("InvSWMaster")
            .Select(
                // Don't expose sensitive columns to the Asset object.
                //   DO NOT include User Fields here.
                "InvSWMasterID AS Id",
                "SoftwareTitle AS Name"
            )
            // Always query on primary-keys.
            .Where("InvSWMasterID", id);

        var sql = Compile(query);

        return _connection.QuerySingleAsync<Asset>(
            sql.Sql,
            sql.NamedBindings
        );
    }
}
