/*
 * Maps an Active Directory property name to a user-defined field id, with the modifier.
 */
namespace Obverel.Domain.Models.IdentityManagement;

public class ViewActiveDirectoryUserMapping
{
    public string PropertyName { get; set; }
    public int UserDefinedFieldId { get; set; }
    public ReferencedEntityStringId ModifiedBy { get; set; }
}
