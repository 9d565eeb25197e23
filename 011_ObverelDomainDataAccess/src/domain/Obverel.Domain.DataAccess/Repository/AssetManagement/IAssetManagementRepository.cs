/*
 * Declares asset lookups: four text searches that return combo box items for operating systems,
 * audited operating systems, browsers and mail clients, plus fetching an asset or a software asset
 * by int id.
 */
using Obverel.Domain.Models;
using Obverel.Domain.DataAccess.Models.AssetManagement;

namespace Obverel.Domain.DataAccess.Repository;

public interface IAssetManagementRepository
{
    Task<IEnumerable<ComboBoxItem>> SearchOperatingSystemsForComboBox(string searchText);
    Task<IEnumerable<ComboBoxItem>> SearchAuditedOperatingSystemsForComboBox(string searchText);
    Task<IEnumerable<ComboBoxItem>> SearchBrowsersForComboBox(string searchText);
    Task<IEnumerable<ComboBoxItem>> SearchMailClientsForComboBox(string searchText);
    Task<Asset> GetAsset(int id);
    Task<Asset> GetSoftwareAsset(int id);
}
