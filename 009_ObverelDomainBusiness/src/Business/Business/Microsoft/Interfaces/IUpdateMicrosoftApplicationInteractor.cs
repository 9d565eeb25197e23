/*
 * Declares updating a Microsoft application for the initiating user and returning the updated view
 * model.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Interfaces;

public interface IUpdateMicrosoftApplicationInteractor
{
    Task<ServiceLayerResponse<ViewMicrosoftApplication>> Update(UpdateMicrosoftApplication application, IUserIds initiatingUser);
}
