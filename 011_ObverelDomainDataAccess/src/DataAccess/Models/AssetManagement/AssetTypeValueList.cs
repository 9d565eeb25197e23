/*
 * Plain id-and-label pair with no logic of its own.
 */
namespace Obverel.Domain.DataAccess.Models.AssetManagement
{
    public class AssetTypeValueList
    {
        public int Id { get; set; }
        public string Label { get; set; }
    }
}
