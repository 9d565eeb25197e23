/*
 * Active Directory user attribute: label, property name and ExtProperty flag.
 */
namespace Obverel.Domain.Models.IdentityManagement;

public class ViewActiveDirectoryUserAttribute
{
    public string LabelName { get; set; }
    public string PropertyName { get; set; }
    public bool ExtProperty { get; set; }
}
