/*
 * Plain data holder for a department name and an internal flag.
 */
namespace Obverel.Domain.Models.Department
{
    public class CreateDepartment
    {
        public string Name { get; set; } = null!;

        public bool IsInternal { get; set; }
    }
}
