/*
 * Shared contract for setting an entity's active flag by integer id; the response carries a
 * boolean.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
namespace Obverel.Domain.Business.Common.Interfaces;

public interface IActiveToggle
{
    Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser);
}
