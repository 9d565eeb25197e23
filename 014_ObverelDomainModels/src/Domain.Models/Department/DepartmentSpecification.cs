/*
 * An immutable pair of a department id and name, fixed at construction in readonly fields and
 * exposed through getter-only properties.
 */
namespace Obverel.Domain.Models.Department
{
    public class DepartmentSpecification {
        private readonly int _id;
        private readonly string _name;

        public int Id => _id;
        public string Name => _name;

        public DepartmentSpecification(int id, string name) {
            _id = id;
            _name = name;
        }
    }
}
