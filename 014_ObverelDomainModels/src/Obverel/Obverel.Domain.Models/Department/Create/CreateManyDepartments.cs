/*
 * Holds a batch of department creation requests, starting as an empty list.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Department
{
    public class CreateManyDepartments
    {
        public IEnumerable<CreateDepartment> Departments { get; set; } = new List<CreateDepartment>();
    }
}
