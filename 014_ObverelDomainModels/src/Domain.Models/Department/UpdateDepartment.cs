/*
 * A mutable department update payload. Iid is a read-only alias that always returns Id, so setting
 * Id changes both.
 */
namespace Obverel.Domain.Models.Department
{
    public class UpdateDepartment
    {
        public int Iid => Id;
        public int Id { get; set; }

        public bool IsActive { get; set; }

        public string Name { get; set; } = null!;

        public bool IsInternal { get; set; }

    }
}
