using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors.Interfaces;
using System.Diagnostics;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    public class ExistingUserEntityPropertyResolver : IExistingUserEntityPropertyResolver
    {
        #region Fields

        private const int _unknownUserTypeId = 0; // User Type 0
        private const int _chunkSizeForUserIdQuery = 5000;
        private readonly IUserRepository _userRepository;

        #endregion //end of fields

        #region Constructors

        public ExistingUserEntityPropertyResolver(
            IUserRepository userRepository
        )
        {
            _userRepository = userRepository;
        }

        #endregion //end of constructors

        #region Private Methods

        private static ResolvableActiveDirectoryUser CloneWithResolvedExistingUserEntityProperties(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            User? userEntity,
            bool canUserBeReactivated
        )
        {
            if (userEntity == null)
            {
                return resolvableActiveDirectoryUser.CloneWithResolvedExistingUserEntityProperties(
                    userIsActive: null,
                    timeZone: null,
                    shouldHonorDaylightSavingTime: null,
                    homePageId: null,
                    redirectAfterIssueSubmitAction: null,
                    listFormat: null,
                    shouldBeUsingCheckExistsMethod: false,
                    resultWasFoundInExternalSystem: false,
                    userType: resolvableActiveDirectoryUser.UserType,
                    canUserBeReactivated: canUserBeReactivated
                );
            }

            return resolvableActiveDirectoryUser.CloneWithResolvedExistingUserEntityProperties(
                userIsActive: userEntity.IsActive,
                timeZone: userEntity.TimeZone,
                shouldHonorDaylightSavingTime: userEntity.ShouldHonorDaylightSavingsTime,
                homePageId: (int)userEntity.HomePage,
                redirectAfterIssueSubmitAction: userEntity.RedirectAfterIssueSubmit.GetString(),
                listFormat: userEntity.ListFormat,
                shouldBeUsingCheckExistsMethod: true,
                resultWasFoundInExternalSystem: userEntity.AuthenticationType == (int)UserAuthenticationType.ActiveDirectory,
                userType: userEntity.IsAgent == true ? UserType.Agent : UserType.EndUser,
                canUserBeReactivated: canUserBeReactivated
            );
        }

        private static string GetListFormatOrDefault(
            string? mappedListFormat
        )
        {
            const string _defaultListFormat = "Standard";

            if (string.IsNullOrEmpty(mappedListFormat) || mappedListFormat.Length <= 0)
            {
                return _defaultListFormat;
            }

            return mappedListFormat;
        }

        private async Task<IDictionary<string, User>> GenerateDictionaryOfUserIdsMappedToEntityUsersForResolvableUserIdCollectionAsync(
            IEnumerable<string> resolvableUserIdCollection
        )
        {
            var _entityUsersMatchingResolvableUserIdList = new List<User>();
            var _chunkedResolvableUserIdCollections = resolvableUserIdCollection.ChunksOfSize(
                _chunkSizeForUserIdQuery
            );

            foreach (IEnumerable<string> _chunkedResolvableUserIdCollection in _chunkedResolvableUserIdCollections)
            {
                var _userFilter = new UserFilter()
                {
                    UserId = StringFilter.MatchAny(_chunkedResolvableUserIdCollection.ToList()),
                };

                var _users = await _userRepository.Get(
                    _userFilter,
                    Obverel.Domain.Models.Permissions.Permission.None
                );

                _entityUsersMatchingResolvableUserIdList.AddRange(_users);
            }

            return _entityUsersMatchingResolvableUserIdList.ToDictionary(
                user => user.Id,
                user => user,
                Globals.UserIdComparer
            );
        }

        private async Task<IReadOnlyCollection<ResolvableActiveDirectoryUser>> GenerateNewUserSetWithResolvedExistingUserEntityPropertiesAsync(
            IEnumerable<ResolvableActiveDirectoryUser> resolvableUserSet,
            bool canUserBeReactivated
        )
        {
            var _resolvableUserSet = resolvableUserSet.EmptyEnumerableIfNull()
                .ToList();

            var _resolvableUserIdCollection = _resolvableUserSet
                .Select(x => x.UserId)
                .ToList();

            var _existingEntityUserDictionary = await GenerateDictionaryOfUserIdsMappedToEntityUsersForResolvableUserIdCollectionAsync(
                _resolvableUserIdCollection
            );

            return _resolvableUserSet
                .Where(radu => radu != null)
                .Select(radu =>
                    CloneWithResolvedExistingUserEntityProperties(
                        radu,
                        _existingEntityUserDictionary.TryGetValue(radu.UserId, out User? _existingEntityUser) ? _existingEntityUser : null,
                        canUserBeReactivated
                    )
                )
                .ToList();
        }

        private async Task<IActiveDirectoryResolutionContainer> GenerateNewContainerWithResolvedExistingUserEntityPropertiesAsync(
            IActiveDirectoryResolutionContainer activeDirectoryResolutionContainer
        )
        {
            IReadOnlyCollection<IErrorContainer>? _newErrorSet = null;

            var _newResolvableUserSetWithResolvedExistingUserEntityProperties = await GenerateNewUserSetWithResolvedExistingUserEntityPropertiesAsync(
                activeDirectoryResolutionContainer.ResolvableUserSet,
                activeDirectoryResolutionContainer.IsUserReactivateFeatureEnabled
            );

            return new ActiveDirectoryResolutionContainer(
                activeDirectoryConfigurations: activeDirectoryResolutionContainer,
               resolvableUserSet: _newResolvableUserSetWithResolvedExistingUserEntityProperties,
               errorsEncountered: _newErrorSet
            );
        }

        #endregion //end of private methods

        #region Public Methods

        public async Task<IActiveDirectoryResolutionContainer> ResolveAsync(
            IResolverDependencyContainer resolverDependencyContainer
        )
        {
            return await resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(
                func: async () =>
                {
                    return await GenerateNewContainerWithResolvedExistingUserEntityPropertiesAsync(
                        resolverDependencyContainer.ActiveDirectoryResolutionContainer
                    );
                },
                traceID: (Globals.TraceEventID)EventIdEnum.ActiveDirectory_ResolveADUserLogicSteps_StandardTraceID,
                shouldExposeToUser: false,
                type: TraceEventType.Verbose
            );
        }

        #endregion //end of public methods
    }
}
