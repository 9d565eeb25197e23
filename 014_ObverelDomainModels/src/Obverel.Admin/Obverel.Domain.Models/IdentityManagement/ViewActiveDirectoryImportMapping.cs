/*
 * Import mapping plus its ModifiedBy reference.
 */
namespace Obverel.Domain.Models.IdentityManagement;

public class ViewActiveDirectoryImportMapping : ActiveDirectoryImportMapping
{
    public ReferencedEntityStringId ModifiedBy { get; set; }
}
