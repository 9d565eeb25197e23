/*
 * Rewrites the user id of each item in a set into a restricted character set and returns new items
 * built by a caller-supplied clone function. Resolve wraps the work in the tracing interactor's
 * before-and-after trace steps at verbose level. GenerateResolvableUserSetWithUserIdsResolved
 * projects each item. ReplaceInvalidUserIdCharactersWithValidCharacters folds each id through an
 * ordered list of regex replacement steps, which are static and shared by all instances.
 */
using Obverel.Domain.Common.Exceptions;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Resolvers.Interfaces;
using Obverel.Domain.Models.User.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Obverel.Domain.Common.Resolvers.User
{
    public class UserIdResolver : IUserIdResolver
    {
        private class UserIdCharacterReplacementStep
        {
            private readonly Regex _patternToReplace;
            private readonly string _textToUseAsReplacement;

            public UserIdCharacterReplacementStep(Regex patternToReplace, string textToUseAsReplacement)
            {
                _patternToReplace = patternToReplace;
                _textToUseAsReplacement = textToUseAsReplacement;
            }

            public Regex PatternToReplace { get { return _patternToReplace; } }
            public string TextToUseAsReplacement { get { return _textToUseAsReplacement; } }
        }

        /// <summary>
        /// Order matters: spaces become dots first, then every character outside letters, digits
        /// and _ - . ( ) @ becomes an underscore, so a space never ends up as an underscore.
        /// Example: "ab cd#1" becomes "ab.cd#1", then "ab.cd_1".
        /// </summary>
        private static readonly IEnumerable<UserIdCharacterReplacementStep> _userIdCharacterReplacementSteps =
            new List<UserIdCharacterReplacementStep>()
            {
                new UserIdCharacterReplacementStep(new Regex(" ", _userIdCharacterReplacementOptions), "."),
                new UserIdCharacterReplacementStep(new Regex(@"[^A-Za-z0-9_\-\.\(\)\@]", _userIdCharacterReplacementOptions), "_")
            };

        /// <summary>
        /// Being a const, this value is usable by the static field initializer above even though it
        /// is declared later.
        /// </summary>
        private const RegexOptions _userIdCharacterReplacementOptions = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant;

        private readonly ITracingInteractor _tracingInteractor;

        public UserIdResolver(ITracingInteractor tracingInteractor)
        {
            _tracingInteractor = tracingInteractor;
        }

        static private string ReplaceInvalidUserIdCharactersWithValidCharacters(string originalUserId)
        {
            // Aggregate starts from the original id and feeds each step's output into the next, in
            // list order.
            return _userIdCharacterReplacementSteps.Aggregate(originalUserId, (validUserId, step) =>
                validUserId.ReplaceTextUsingRegEx(step.PatternToReplace, step.TextToUseAsReplacement));
        }

        private IEnumerable<T> GenerateResolvableUserSetWithUserIdsResolved<T>(IEnumerable<T> resolvableUsers, Func<T, string, T> cloneWithResolvedUserIdAction)
            where T : IUserIdResolvableUser
        {
            // ToList runs the projection immediately, inside the function passed to the tracing
            // wrapper, rather than whenever the caller later enumerates the result.
            return resolvableUsers
                .Select(x => cloneWithResolvedUserIdAction(x, ReplaceInvalidUserIdCharactersWithValidCharacters(x.ResolvableUserId)))
                .ToList();
        }

        public IEnumerable<T> Resolve<T>
        (
            IEnumerable<T> resolvableUsers,
            Func<T, string, T> cloneWithResolvedUserIdAction
        )
            where T : IUserIdResolvableUser
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps
            (
                () => GenerateResolvableUserSetWithUserIdsResolved(resolvableUsers, cloneWithResolvedUserIdAction),
                Globals.Globals.TraceEventID.DomainCommonTraceEvent,
                traceEventType: TraceEventType.Verbose
                //Parameters are used synchronously (ie not transferred to or used on another thread) and don't need to be cloned
            );
        }
    }
}
