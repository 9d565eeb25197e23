/*
 * Decides, for each user read from Active Directory, whether the user is active there and whether
 * they are kept out of the import, and returns a new resolution container holding the updated
 * users. Resolve is the entry point: it runs the per-user work inside before-and-after trace
 * steps. Each user is cloned with two results: an exclusion flag and an active flag. The exclusion
 * flag comes from the reactivate feature switch, the user's existing mapping and login state, and
 * fixed regex lists for descriptions and account names. Users whose mapping to an existing user
 * has not been resolved yet get an error instead, so the earlier existence step must run before
 * this one.
 */
namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    using global::Obverel.Domain.Common.ExtensionMethods;
    using global::Obverel.Domain.Business.ActiveDirectory.Extensions;
    using global::Obverel.Domain.Business.ActiveDirectory.Interfaces;
    using global::Obverel.Domain.Business.ActiveDirectory.Models;
    using global::Obverel.Domain.Common.Interactors;
    using global::Obverel.Domain.Models.User.Errors;
    using global::Obverel.Domain.Models.User.Errors.Interfaces;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    internal static class ActiveDirectoryAccountStateResolver
    {
        #region Private Fields (Constants)

        private const int _bitFlagForEnabledActiveDirectoryAccount = 0x200;
        private const string _userEntityExistenceNotResolvedErrorMessage = "Existence of user entity must be resolved before resolving Active Directory account state.";

        /// <summary>
        /// The patterns match case-insensitively and culture-invariantly, so "guest" and "GUEST"
        /// are treated the same. Compiled suits these regexes because they are built once in static
        /// fields and reused for every user.
        /// </summary>
        private const RegexOptions _exclusionPatternOptions =
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant;

        private const string _builtInAccountRegexExclusionPattern = "BUILT-IN ACCOUNT";
        private const string _manualRegexExclusionPattern = "INACTIVE FOR OBVEREL";
        private const string _aspNetAccountNameExclusionPattern = "^ASPNET$";
        private const string _administratorAccountNameExclusionPattern = "^Administrator$";
        private const string _guestAccountNameExclusionPattern = "^Guest$";
        private const string _sqlDebuggerAccountNameExclusionPattern = "^SQLDebugger$";
        private const string _iisIuserAccountNameExclusionPattern = @"^IUSR_.*";
        private const string _iisIwamAccountNameExclusionPattern = @"^IWAM_.*";

        #endregion

        #region Private Fields (Static)

        /// <summary>
        /// These patterns have no anchors, so they match anywhere in the description. For example,
        /// "Former staff - inactive for Obverel" matches the manual pattern.
        /// </summary>
        private static readonly List<Regex> _descriptionPatternsThatExcludeUsersFromImport =
            new List<Regex>
            {
                new Regex(_builtInAccountRegexExclusionPattern, _exclusionPatternOptions),
                new Regex(_manualRegexExclusionPattern, _exclusionPatternOptions)
            };

        /// <summary>
        /// The exact-name patterns are anchored at both ends, so "^Guest$" matches "guest" but not
        /// "Guest2". The IUSR_ and IWAM_ patterns only anchor the start, so they match any name
        /// with that prefix, such as "iusr_web01".
        /// </summary>
        private static readonly List<Regex> _samAccountNamePatternsThatExcludeUsersFromImport =
            new List<Regex>
            {
                new Regex(_aspNetAccountNameExclusionPattern, _exclusionPatternOptions),
                new Regex(_administratorAccountNameExclusionPattern, _exclusionPatternOptions),
                new Regex(_guestAccountNameExclusionPattern, _exclusionPatternOptions),
                new Regex(_sqlDebuggerAccountNameExclusionPattern, _exclusionPatternOptions),
                new Regex(_iisIuserAccountNameExclusionPattern, _exclusionPatternOptions),
                new Regex(_iisIwamAccountNameExclusionPattern, _exclusionPatternOptions)
            };

        #endregion

        #region Private Methods (Extensions)

        /// <summary>
        /// ToList makes the list right away, so the regexes and clones run once here rather than
        /// each time the new container's user set is enumerated.
        /// </summary>
        private static IEnumerable<ResolvableActiveDirectoryUser> ResolveActiveDirectoryAccountStates(
            this IActiveDirectoryResolutionContainer resolutionContainer) =>
            resolutionContainer.ResolvableUserSet
                .Select(x => CloneWithResolvedActiveDirectoryAccountState(x, resolutionContainer.IsUserReactivateFeatureEnabled))
                .ToList();

        #endregion

        #region Private Methods

        private static ResolvableActiveDirectoryUser CloneWithResolvedActiveDirectoryAccountState(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone, bool isUserReactivateEnabled)
        {
            // A null IsMappedToExistingUser means the existence step has not run for this user.
            // The user is returned with an error and without account-state results.
            if (resolvableActiveDirectoryUserToClone.IsMappedToExistingUser == null)
                return CloneWithUserEntityExistenceNotResolvedError(resolvableActiveDirectoryUserToClone);

            // The active state is worked out once and used twice: as input to the exclusion rule
            // and as the stored active flag.
            var isActiveInActiveDirectory = IsActiveInActiveDirectory(resolvableActiveDirectoryUserToClone);
            return resolvableActiveDirectoryUserToClone.CloneWithResolvedActiveDirectoryAccountState(
                IsUserExcludedFromImport(resolvableActiveDirectoryUserToClone, isActiveInActiveDirectory, isUserReactivateEnabled),
                isActiveInActiveDirectory);
        }

        private static ResolvableActiveDirectoryUser CloneWithUserEntityExistenceNotResolvedError(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone) =>
            resolvableActiveDirectoryUserToClone.CloneWithErrors(
                new ErrorContainerSet(
                    new List<IErrorContainer>
                    {
                        new ErrorContainer(_userEntityExistenceNotResolvedErrorMessage)
                    })
                );

        /// <summary>
        /// Returns true (excluded) unless all four gates pass. Once they pass, only an unmapped
        /// user who is disabled in Active Directory is excluded. Examples: an unmapped new user
        /// enabled in Active Directory is imported and a disabled one is excluded. A mapped user
        /// who authenticates against Obverel is always excluded. A mapped user who is active in
        /// Obverel but does not authenticate against it is imported whatever their Active Directory
        /// state.
        /// </summary>
        private static bool IsUserExcludedFromImport(
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser, bool isActiveInActiveDirectory, bool isUserReactivateEnabled)
        {
            // The caller has already rejected a null IsMappedToExistingUser, so GetValueOrDefault
            // here only unwraps a known value.
            var isUserSetting = isUserReactivateEnabled || resolvableActiveDirectoryUser.IsActiveInObverel || !resolvableActiveDirectoryUser.IsMappedToExistingUser.GetValueOrDefault();
            var isPotentialAdministratorOrNewUser = !resolvableActiveDirectoryUser.IsMappedToExistingUser.GetValueOrDefault() || !resolvableActiveDirectoryUser.IsAuthenticatedAgainstObverel;
            var isManualInactive = resolvableActiveDirectoryUser.SearchResultContainer.Description.DoesMatchAnyRegexInSet(_descriptionPatternsThatExcludeUsersFromImport);
            var isSystemUser = resolvableActiveDirectoryUser.SearchResultContainer.UserLoginId.DoesMatchAnyRegexInSet(_samAccountNamePatternsThatExcludeUsersFromImport);

            if (isUserSetting
                && isPotentialAdministratorOrNewUser
                && !isManualInactive
                && !isSystemUser)
                return !resolvableActiveDirectoryUser.IsMappedToExistingUser.GetValueOrDefault() && !isActiveInActiveDirectory;

            return true;
        }

        /// <summary>
        /// A missing UserAccountControl value reaches IsDisabled as 0.
        /// </summary>
        private static bool IsActiveInActiveDirectory(ResolvableActiveDirectoryUser resolvableActiveDirectoryUser) =>
            !UserAccountControl.IsDisabled(resolvableActiveDirectoryUser.SearchResultContainer.UserAccountControl.GetValueOrDefault());

        #endregion

        /// <summary>
        /// The new container is built from the incoming one plus the re-resolved user list, so the
        /// incoming container's user set is replaced in the result and not modified.
        /// </summary>
        public static IActiveDirectoryResolutionContainer Resolve(IResolverDependencyContainer resolverDependencyContainer) =>
            resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => new ActiveDirectoryResolutionContainer(resolverDependencyContainer.ActiveDirectoryResolutionContainer, resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolveActiveDirectoryAccountStates()), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
    }
}
