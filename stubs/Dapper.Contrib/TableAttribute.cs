// Stand-in for Dapper.Contrib (not served): names the table an entity type is read from.
namespace Dapper.Contrib.Extensions;

[AttributeUsage(AttributeTargets.Class)]
public class TableAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
