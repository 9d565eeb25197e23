// Stand-in for Dapper.Contrib (not served): marks the key property of an entity type.
namespace Dapper.Contrib.Extensions;

[AttributeUsage(AttributeTargets.Property)]
public class KeyAttribute : Attribute
{
}
