/*
 * Declares delete, paged search, create and update for departments, each given the initiating
 * user's ids. Create and update return the department view, while delete returns a response
 * without a payload.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
namespace Obverel.Domain.Business.Departments.Interfaces;

public interface IDepartmentInteractor
{
    Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUserId);

    Task<PagedServiceLayerResponse<ViewDepartment>> Search(DepartmentFilter filter, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewDepartment>> Create(CreateDepartment department, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewDepartment>> Update(UpdateDepartment department, IUserIds initiatingUser);
}
