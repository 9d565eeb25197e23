/*
 * Flat query row for an asset in which each linked entity (type, location, assigned user,
 * organization, department, creator, modifier) appears as id and name side by side, with user
 * links also carrying an Iid. Every link field is nullable, so an asset with no type, location or
 * assignee still binds; only Id and IsActive are non-nullable value types.
 */
namespace Obverel.Domain.DataAccess.Models.Assets
{
    public class QueriedAsset
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? TypeId { get; set; }
        public string TypeName { get; set; }
        public string InventoryNbr { get; set; }
        public int? AssetLocationId { get; set; }
        public string AssetLocationName { get; set; }
        public string AssignedUserId { get; set; }
        public int? AssignedUserIid { get; set; }
        public string AssignedUserName { get; set; }
        public int? OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public int? DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public string CreatedByUserId { get; set; }
        public int? CreatedByUserIid { get; set; }
        public string CreatedByUserName { get; set; }
        public string ModifiedByUserId { get; set; }
        public int? ModifiedByUserIid { get; set; }
        public string ModifiedByUserName { get; set; }
        public bool IsActive { get; set; }
    }
}
