/*
 * Declares asynchronous access to user dashboard modules: a paged search by root filter, and an
 * update that takes a separate update model.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDashboardModule;
using Obverel.Domain.Models.UserDashboardModules;

namespace Obverel.Domain.DataAccess.Repository.UserDashboardModules.Interfaces;

public interface IUserDashboardModuleRepository
{
    Task<Paged<ViewUserDashboardModule>> Search(UserDashboardModuleRootFilter filter);

    Task Update(UpdateUserDashboardModule userDashboardModule);
}
