/*
 * Declares class operations: listing active classes, paged search, create, update and delete, plus
 * SetActiveStatus inherited from IActiveToggle.
 */
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Classes;
namespace Obverel.Domain.Business.Classes.Interfaces;

public interface IClassInteractor : IActiveToggle
{
    /// <summary>
    /// Unlike the other members, it takes no initiating user and returns a bare list instead of a
    /// service-layer response.
    /// </summary>
    Task<IEnumerable<ViewClass>> RetrieveActiveClasses();

    Task<PagedServiceLayerResponse<ViewClass>> Search(ClassRootFilter filter, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewClass>> Create(CreateClass issueClass, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewClass>> Update(UpdateClass issueClass, IUserIds initiatingUser);

    Task<ServiceLayerResponse> Delete(int issueClassId, IUserIds initiatingUser);
}
