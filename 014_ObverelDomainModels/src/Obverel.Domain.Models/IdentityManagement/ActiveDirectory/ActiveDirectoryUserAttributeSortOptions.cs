/*
 * Three sortable columns numbered 0 to 2; LabelName is the default.
 */
namespace Obverel.Domain.Models.IdentityManagement
{
    public enum ActiveDirectoryUserAttributeSortOptions
    {
        LabelName,
        PropertyName,
        ExtProperty
    }
}
