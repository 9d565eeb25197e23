/*
 * Adds a group from an AddGroup request and returns the resulting group model in a service
 * response.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
namespace Obverel.Domain.Business.Groups.Interfaces;

public interface IAddGroupInteractor
{
    Task<ServiceLayerResponse<Models.Group.Group>> Add(AddGroup group, IUserIds initiatingUser);
}
