/*
 * Plain id-and-name records for asset management lookup values: approval and asset statuses,
 * locations, types, manufacturers, operating systems, vendors, and software companies, license
 * types, titles, purchases and registries. None carries logic or validation. SoftwarePurchase
 * alone names its text TitleName instead of Name, so code that treats these types alike by
 * property name must handle it separately.
 */
namespace Obverel.Domain.DataAccess.Models.AssetManagement
{
    public class ApprovalStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Asset
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class AssetLocation
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class AssetStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class AssetType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Manufacturer
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// This type shares its simple name with System.OperatingSystem, so a file importing both
    /// namespaces must qualify one of them.
    /// </summary>
    public class OperatingSystem
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class SoftwareCompany
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class SoftwareLicenseType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }    
    public class SoftwarePurchase
    {
        public int Id { get; set; }
        public string TitleName { get; set; }
    }

    public class SoftwareRegistry
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class SoftwareTitle
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Vendor
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
