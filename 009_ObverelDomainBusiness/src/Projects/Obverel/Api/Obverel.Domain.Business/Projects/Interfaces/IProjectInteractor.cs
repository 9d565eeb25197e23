/*
 * Declares an asynchronous paged project search and a lookup of project ids available to a user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Projects;

namespace Obverel.Domain.Business.Projects.Interfaces
{
    public interface IProjectInteractor
    {
        Task<PagedServiceLayerResponse<ViewProject>> Search(ProjectFilter filter, IUserIds initiatingUser);

        /// <summary>
        /// T has no constraint, so any user representation compiles here.
        /// </summary>
        Task<IEnumerable< int>> GetProjectIdsAvailableToUser<T>(T initiatingUser);
    }
}
