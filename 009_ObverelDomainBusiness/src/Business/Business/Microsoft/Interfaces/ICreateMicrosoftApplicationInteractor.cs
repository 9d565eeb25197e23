/*
 * Declares creating a Microsoft application for the initiating user, returning its view model in a
 * ServiceLayerResponse.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Interfaces;

public interface ICreateMicrosoftApplicationInteractor
{
    Task<ServiceLayerResponse<ViewMicrosoftApplication>> Create(
        CreateMicrosoftApplication application,
        IUserIds initiatingUser);


}
