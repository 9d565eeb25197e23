/*
 * A bulk import that takes a sequence of departments to create and the initiating user's id.
 */
using Obverel.Domain.Models.Department;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Departments.Import.Interfaces
{
    public interface IDepartmentImportRepository
    {
        Task ImportDepartments(IEnumerable<CreateDepartment> departments, string initiatingUserId);
    }
}
