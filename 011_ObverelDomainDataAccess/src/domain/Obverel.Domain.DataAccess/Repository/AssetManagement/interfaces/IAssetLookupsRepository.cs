/*
 * Declares single-record lookups by int id for asset reference data: type, type value list,
 * location, manufacturer, operating system, approval status, vendor and status.
 */
using Obverel.Domain.DataAccess.Models.AssetManagement;
using MonolithManufacturer = Obverel.Domain.DataAccess.Models.AssetManagement.Manufacturer;
using MonolithVendor = Obverel.Domain.DataAccess.Models.AssetManagement.Vendor;
using MonolithOperatingSystem = Obverel.Domain.DataAccess.Models.AssetManagement.OperatingSystem;
using MonolithApprovalStatus = Obverel.Domain.DataAccess.Models.AssetManagement.ApprovalStatus;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;

public interface IAssetLookupsRepository
{
    Task<AssetType> GetAssetType(int id);
    Task<AssetTypeValueList> GetAssetTypeValueList(int id);
    Task<AssetLocation> GetAssetLocation(int id);
    Task<MonolithManufacturer> GetManufacturer(int id);
    Task<MonolithOperatingSystem> GetOperatingSystem(int id);
    Task<MonolithApprovalStatus> GetApprovalStatus(int id);
    Task<MonolithVendor> GetVendor(int id);
    Task<AssetStatus> GetAssetStatus(int id);
}
