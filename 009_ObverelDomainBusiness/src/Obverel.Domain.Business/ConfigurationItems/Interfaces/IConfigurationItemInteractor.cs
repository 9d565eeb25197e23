/*
 * Declares paged search, create, update and delete for configuration items, each given the
 * initiating user's ids. Because it extends IActiveToggle, implementers must also provide
 * SetActiveStatus.
 */
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.ConfigurationItems;
namespace Obverel.Domain.Business.ConfigurationItems.Interfaces;

public interface IConfigurationItemInteractor : IActiveToggle
{
    Task<PagedServiceLayerResponse<ViewConfigurationItem>> Search(ConfigurationItemRootFilter filter, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewConfigurationItem>> Create(CreateConfigurationItem configurationItem, IUserIds initiatingUser);

    Task<ServiceLayerResponse<ViewConfigurationItem>> Update(UpdateConfigurationItem configurationItem, IUserIds initiatingUser);

    /// <summary>
    /// Delete identifies the item only by its integer id and returns a response with no payload.
    /// </summary>
    Task<ServiceLayerResponse> Delete(int configurationItemId, IUserIds initiatingUser);
}
