/*
 * Updates a group from an UpdateGroup request and returns the resulting group model in a service
 * response.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
namespace Obverel.Domain.Business.Groups.Interfaces;

public interface IEditGroupInteractor
{
    Task<ServiceLayerResponse<Models.Group.Group>> Update(UpdateGroup group, IUserIds initiatingUser);
}
