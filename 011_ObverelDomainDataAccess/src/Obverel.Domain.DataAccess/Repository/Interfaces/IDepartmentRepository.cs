/*
 * Activatable department access: paged search, create returning an int, update, delete, an
 * existence check by id, and a read whose id and result may both be null.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IDepartmentRepository: IActivatable
    {
        Task<Paged<ViewDepartment>> Search(DepartmentFilter filter);

        Task Delete(int id, string initiatingUserId);

        Task<int> Create(CreateDepartment issueClass, string initiatingUserId);

        Task Update(UpdateDepartment issueClass, string initiatingUserId);

        Task<bool> ExistsAsync(int id);
        Task<ViewDepartment?> GetById(int? id);
    }
}
