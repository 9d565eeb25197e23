/*
 * Gathers what the current request needs to know about a user: the user's id, whether the user's
 * primary organization is internal, and the user's effective license permissions. The user is
 * loaded first because the organization lookup needs the id of the user's primary organization.
 * Permissions are looked up with the userId string passed in, not with the loaded user's id. The
 * two private helpers only forward to the repositories.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.Visibility;

namespace Obverel.Domain.Business.Visibility
{
    public class ContextUserInteractor : IContextUserInteractor
    {
        private readonly IOrganizationRepository _organizationRepository;
        private readonly IUserRepository _userRepository;
        private readonly IApplicationLicenseInteractor _applicationLicense;

        public ContextUserInteractor(IOrganizationRepository organizationRepository, IUserRepository userRepository, IApplicationLicenseInteractor applicationLicense)
        {
            _organizationRepository = organizationRepository;
            _userRepository = userRepository;
            _applicationLicense = applicationLicense;
        }

        /// <summary>
        /// Sequential awaits are required here, since GetOrganization takes its id from the loaded
        /// user.
        /// </summary>
        public async Task<ContextUser> GetContextUserInfo(string userId)
        {
            var user = await GetUser(userId);
            var organization = await GetOrganization(user.PrimaryOrganization.Id);

            return new ContextUser
            {
                UserId = user.Id,
                IsInInternalOrganization = organization.IsInternal,
                EffectivePermissions = _applicationLicense.GetApplicationUserPermissionsForUserID(userId)
            };
        }

        private async Task<ExistingOrganization> GetOrganization(int organizationId)
        {
            return await _organizationRepository.GetOrganizationAsync(organizationId);
        }

        private async Task<Models.User.User> GetUser(string userId)
        {
            return await _userRepository.GetById(userId);
        }
    }
}
