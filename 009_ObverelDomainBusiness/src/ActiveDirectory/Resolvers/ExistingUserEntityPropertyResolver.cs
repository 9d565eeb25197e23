/*
 * Fills in each Active Directory user's stored-account properties from the user repository.
 * ResolveAsync runs the work inside a trace step. Every user id in the container's user set is
 * queried against the repository in chunks, and the results are indexed by id. Each user is then
 * cloned with the values of its matching record, or marked as not existing when none is found. The
 * clones replace the user set in a new container that also receives a null error set, and the
 * container's reactivation flag is copied onto every clone.
 */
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
        /// <summary>
        /// Upper bound on how many user ids go into one repository query; the id list is split with
        /// ChunksOfSize, and each chunk becomes its own MatchAny filter.
        /// </summary>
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
            // A null entity means no stored record matched the user id. The entity-derived
            // settings stay null, the user counts as new and not authenticated against Obverel,
            // and the user type already on the Active Directory user is kept.
            if (userEntity == null)
            {
                return resolvableActiveDirectoryUser.CloneWithResolvedExistingUserEntityProperties(
                    isActiveInObverel: null,
                    timeZoneId: null,
                    isTimeZoneDltHonored: null,
                    homePageId: null,
                    redirectToUrl: null,
                    listFormat: null,
                    isExistingUser: false,
                    isAuthenticatedAgainstObverel: false,
                    userType: resolvableActiveDirectoryUser.UserType,
                    canReactivateInactiveUser: canUserBeReactivated
                );
            }

            // With a record, the stored values win. The home page enum is cast to its int value
            // and the redirect setting becomes text via ToString. Authentication counts as Obverel
            // only when AuthenticationType equals that enum's value, and only an IsAgent of true
            // yields Agent.
            return resolvableActiveDirectoryUser.CloneWithResolvedExistingUserEntityProperties(
                isActiveInObverel: userEntity.IsActive,
                timeZoneId: userEntity.TimeZone,
                isTimeZoneDltHonored: userEntity.ShouldHonorDaylightSavingsTime,
                homePageId: (int)userEntity.HomePage,
                redirectToUrl: userEntity.RedirectAfterIssueSubmit.ToString(),
                listFormat: userEntity.ListFormat,
                isExistingUser: true,
                isAuthenticatedAgainstObverel: userEntity.AuthenticationType == (int)UserAuthenticationType.Obverel,
                userType: userEntity.IsAgent == true ? UserType.Agent : UserType.EndUser,
                canReactivateInactiveUser: canUserBeReactivated
            );
        }

        /// <summary>
        /// Returns "Standard" for a null or empty value and the given text otherwise, so " " comes
        /// back unchanged.
        /// </summary>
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

        /// <summary>
        /// Queries the repository once per chunk and merges all returned users into one dictionary
        /// keyed by Id under Globals.UserIdComparer, which also governs the later TryGetValue
        /// lookups; two returned users with the same Id under that comparer make ToDictionary
        /// throw.
        /// </summary>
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

                // Awaited one chunk at a time, so the queries run one after another.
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

        /// <summary>
        /// The input is materialized once so the id list and the later projection read the same
        /// users, and all records are fetched before any clone is built.
        /// </summary>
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

            // A missing key yields null, which sends that user down the not-existing branch of the
            // clone helper.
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

        /// <summary>
        /// Feeds the container's user set and IsUserReactivateFeatureEnabled into the user-set
        /// step, then builds the new container from the original, the resolved users and the null
        /// error set.
        /// </summary>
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
                activeDirectoryResolutionContainer,
               _newResolvableUserSetWithResolvedExistingUserEntityProperties,
               _newErrorSet
            );
        }

        #endregion //end of private methods

        #region Public Methods

        /// <summary>
        /// The lookup and cloning run inside the tracing interactor's before-and-after trace steps
        /// under the ActiveDirectory event id at Verbose level.
        /// </summary>
        public async Task<IActiveDirectoryResolutionContainer> ResolveAsync(
            IResolverDependencyContainer resolverDependencyContainer
        )
        {
            return await resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(
                async () =>
                {
                    return await GenerateNewContainerWithResolvedExistingUserEntityPropertiesAsync(
                        resolverDependencyContainer.ActiveDirectoryResolutionContainer
                    );
                },
                Globals.TraceEventID.ActiveDirectory,
                false,
                TraceEventType.Verbose
            );
        }

        #endregion //end of public methods
    }
}
