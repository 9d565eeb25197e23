/*
 * Declares reading preferences as a UiPreferencesView and saving a UiPreferences model through a
 * non-generic ServiceLayerResponse.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users.Interfaces;

public interface IUserUiPreferencesInteractor
{
    Task<ServiceLayerResponse<UiPreferencesView>> Get(IUserIds user);
    Task<ServiceLayerResponse> Save(UiPreferences preferences, IUserIds initiatingUserId);
}
