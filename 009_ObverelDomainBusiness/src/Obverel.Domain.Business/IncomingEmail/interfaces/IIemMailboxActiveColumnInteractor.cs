/*
 * Sets an active flag by id; it has the same shape as IActiveToggle.SetActiveStatus but does not
 * extend it.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
namespace Obverel.Domain.Business.IncomingEmail.interfaces;

public interface IIemMailboxActiveColumnInteractor
{
    Task<ServiceLayerResponse<bool>> SetIemMailboxActiveStatus(int id, bool isActive, IUserIds initiatingUser);
}
