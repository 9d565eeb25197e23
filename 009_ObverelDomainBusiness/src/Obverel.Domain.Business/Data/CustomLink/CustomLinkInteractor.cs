/*
 * Switches a custom link between active and inactive on behalf of a user, implementing
 * IActiveToggle. The change is made through the menu item repository and guarded by the menu edit
 * claim. Failures are logged and returned as an Error info rather than thrown.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.CustomLink.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Menus;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.CustomLink
{
    public class CustomLinkInteractor
        (
            ILogger<CustomLinkInteractor> logger,
            IApplicationParameterInteractor parameterInteractor,
            IClaimsAuthorizer claimsAuthorizer,
            ICachedParametersRepository cachedParametersRepository,
            IMenuItemRepository menuItemRepository
        ) : ICustomLinkInteractor, IActiveToggle
    {
        private readonly ILogger<CustomLinkInteractor> _logger = logger;
        private readonly IApplicationParameterInteractor _parameterInteractor = parameterInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer;
        private readonly ICachedParametersRepository _cachedParametersRepository = cachedParametersRepository;
        private readonly IMenuItemRepository _menuItemRepository = menuItemRepository;

        public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();

            try
            {
                // Authorization is the only check here: no validator runs, and an unauthorized
                // caller gets an Unauthorized info without the repository being called.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.MenuItem_EditMenu, initiatingUser))
                    return response.AddInfo<Unauthorized>("User is not authorized to edit a Custom Link");

                // The repository's bool result becomes the response data alongside a Success info.
                var result = await _menuItemRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

                response
                    .AddInfo<Success>("Custom Link updated")
                    .SetData(result);
            }

            catch (Exception ex)
            {
                // Any exception from the authorizer or the repository lands here and is turned
                // into a generic Error info.
                _logger.Error("A problem occurred while updating the Custom Link ", ex);
                response.AddInfo<Error>("A problem occurred while updating the Custom Link ");
            }
            return response;
        }

    }
}
