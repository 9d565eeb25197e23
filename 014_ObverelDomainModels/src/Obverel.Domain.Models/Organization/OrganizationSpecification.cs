/*
 * An id and name pair, both fixed by the constructor and exposed only through read-only
 * properties.
 */
namespace Obverel.Domain.Models.Organization;

public class OrganizationSpecification
{
    private readonly int _id;
    private readonly string _name;

    public int Id => _id;
    public string Name => _name;

    public OrganizationSpecification (int id, string name)
    {
        _id = id;
        _name = name;
    }
}
