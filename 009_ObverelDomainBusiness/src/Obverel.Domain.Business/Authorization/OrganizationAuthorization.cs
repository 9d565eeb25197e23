using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;

namespace Obverel.Domain.Business.Authorization;

/// <summary>
/// A user may view an organization's information when they are a member of it, or a system administrator.
/// </summary>
public class OrganizationAuthorization : IOrganizationAuthorization
{
    private readonly IUserRepository _userRepository;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;

    public OrganizationAuthorization(IUserRepository userRepository, IApplicationLicenseInteractor applicationLicenseInteractor)
    {
        _userRepository = userRepository;
        _applicationLicenseInteractor = applicationLicenseInteractor;
    }

    public async Task<bool> CanViewOrganization(int organizationId, string userId) =>
        _applicationLicenseInteractor.IsUserSysAdmin(userId) ||
        (await _userRepository.GetIdsOfOrganizationsUserIsMemberOf(userId)).Contains(organizationId);
}
