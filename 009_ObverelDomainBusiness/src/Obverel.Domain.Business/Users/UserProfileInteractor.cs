/*
 * Builds a user's profile with a flat set of permission flags, after checking that the requesting
 * user may view that profile. The string-id overload does the work: it authorizes, loads the
 * stored profile, reads the agent flag from the user-info cache and the license-derived
 * permissions, and fills a PublicPermission from them. The numeric overload only resolves the user
 * number to an id and delegates, so both paths pass the same authorization check.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users;

public class UserProfileInteractor : IUserProfileInteractor
{
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IUserRepository _userRepository;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly IUserIdsFactory _userIdsFactory;
    private readonly IUserInfoCaching _userInfoCaching;

    public UserProfileInteractor(
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        IClaimsAuthorizer claimsAuthorizer,
        IUserRepository userRepository, 
        IApplicationLicenseInteractor applicationLicenseInteractor,
        IUserIdsFactory userIdsFactory,
        IUserInfoCaching userInfoCaching)
    {
        // Dependencies are null-checked here, so a missing one fails when the interactor is built
        // rather than on first use.
        _entityClaimsAuthorizer = entityClaimsAuthorizer ?? throw new ArgumentNullException(nameof(entityClaimsAuthorizer));
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _userRepository = userRepository ?? 
                          throw new ArgumentNullException(nameof(userRepository));
        _applicationLicenseInteractor =
            applicationLicenseInteractor ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
        _userIdsFactory = userIdsFactory ?? throw new ArgumentNullException(nameof(userIdsFactory));
        _userInfoCaching = userInfoCaching;
    }

    public async Task<ServiceLayerResponse<UserProfile>> GetProfile(string userId, IUserIds initiatingUser)
    {
        // The check is made against the target user entity for the initiating user; on failure the
        // response carries an Unauthorized info and no data, and no repository call is made.
        if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.User_ViewProfile, userId, initiatingUser))
        {
            return new ServiceLayerResponse<UserProfile>().AddInfo<Unauthorized>("User is not authorized to view profile.");
        }
        var userProfile = await _userRepository.GetProfile(userId);
        // A cache miss yields null, which the null-conditional and the == true comparison turn
        // into false, so an unknown user counts as not an agent.
        var isAgent = (await _userInfoCaching.GetById(userId))?.IsAgent == true;
        var permissions =_applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(userId);

        // Most flags are read straight from the license permission bits with HasFlag;
        // CanUseIssueTokens comes from agent status instead, and CanManageSupportUserRequests is a
        // claim check made for the profiled user, not the initiating user.
        userProfile.Permission = new PublicPermission
        {
            IsSysAdmin = permissions.IsSystemAdministrator,
            CanAdmin = permissions.Permissions.HasFlag(Permission.CanAdmin),
            IsReadOnlyAdmin = permissions.Permissions.HasFlag(Permission.IsReadOnlyAdmin),
            CanUseQuickNotes = permissions.Permissions.HasFlag(Permission.CanUseQuickNotes),
            CanUseIssueTokens = isAgent,
            CanEditKBArticles = permissions.Permissions.HasFlag(Permission.CanEditKBArticles),
            CanDoPrivateAttachments = permissions.Permissions.HasFlag(Permission.CanDoPrivateAttachments),
            CanManageSupportUserRequests = await _claimsAuthorizer.Authorize(AuthorizationClaim.User_ManageSupportUser,
                _userIdsFactory.Create(userId)),
            CanDeleteIssues = permissions.Permissions.HasFlag(Permission.CanDeleteIssues),
            CanMaintain = permissions.Permissions.HasFlag(Permission.CanMaintain),
            CanDoBilling = permissions.Permissions.HasFlag(Permission.CanDoBilling),
            CanManageAssets = permissions.Permissions.HasFlag(Permission.CanManageAssets)
        };
        
        return new ServiceLayerResponse<UserProfile> {Data = userProfile};
    }

    public async Task<ServiceLayerResponse<UserProfile>> GetProfile(int userNumber, IUserIds initiatingUser)
    {
        // The number is resolved before any authorization; the id-based overload then performs the
        // check.
        var userId = await _userRepository.GetUserId(userNumber);

        return await GetProfile(userId, initiatingUser);
    }
}
