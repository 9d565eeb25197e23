/*
 * Marker attribute with no members of its own, allowed only on properties.
 */
namespace Obverel.Domain.Models.Import;

[AttributeUsage(AttributeTargets.Property)]
public class OptionalImportColumnAttribute : Attribute
{
}
