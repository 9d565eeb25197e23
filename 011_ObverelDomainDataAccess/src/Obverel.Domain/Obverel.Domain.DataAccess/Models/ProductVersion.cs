/*
 * Product version record with a numeric id, plus name, display name, build and variant strings.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ProductVersion
{
    public int VersionID { get; set; }

    public string VersionName { get; set; }

    public string DisplayName { get; set; }

    public string Build { get; set; }

    public string Variant { get; set; }
}
