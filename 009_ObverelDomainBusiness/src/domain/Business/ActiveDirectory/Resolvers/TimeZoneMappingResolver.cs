/*
 * Assigns each user a time zone id and daylight-saving flag from the time zone mappings, as a
 * traced step. Resolve builds a new container from the current one and the sequence from
 * ResolveUserSet, which hands each user and the container's time zone mapping set to
 * ResolveSingleUser. A user that already has both values is kept as is. Otherwise a matching,
 * fully set mapping supplies the values, with defaults filling gaps. A user with no usable mapping
 * gets an extra error.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.Models.User.Errors;


namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    internal static class TimeZoneMappingResolver
    {
        private const string _timeZoneNotFoundError = "A TimeZone mapping was not found for the user";
        private const int _defaultTimeZoneId = 26;
        private const bool _defaultDoesTimeZoneHonorDaylightSavingTime = true;

        private static IEnumerable<ResolvableActiveDirectoryUser> ResolveUserSet(
            IActiveDirectoryResolutionContainer container
        ) =>
            container.ResolvableUserSet
                .Select(ru =>
                    ResolveSingleUser(ru, container.ActiveDirectoryMappingContainer.TimeZoneActiveDirectoryMappingSet)
                );

        private static ResolvableActiveDirectoryUser ResolveSingleUser(
            ResolvableActiveDirectoryUser user,
            IEnumerable<TimeZoneActiveDirectoryMapping> mappings
        )
        {
            // TimeZoneId must be above zero as well as present, so a user with TimeZoneId 0 goes
            // through mapping again even when both values are set.
            if (user.TimeZoneId.HasValue && user.IsTimeZoneDltHonored.HasValue && user.TimeZoneId > 0)
            {
                return user;
            }

            var foundMapping = mappings
                    .ResolveOneThatMatchesUser(user);

            // A found mapping with either value null counts as no mapping and leads to the error
            // below.
            if (foundMapping != null && foundMapping.IsMappingSet())
            {
                int timeZoneId = GetTimeZoneIdOrDefaultFromTemplate(foundMapping);
                bool isDltHonored = GetDoesTimeZoneHonorDaylightSavingTimeOrDefaultFromTemplate(foundMapping);

                return user.CloneWithResolvedTimeZoneIdAndIsTimeZoneDltHonored(timeZoneId, isDltHonored);
            }
            
            return user.CloneWithAdditionalErrors(
                new[] { new ErrorContainer(_timeZoneNotFoundError) }
            );
        }

        private static int GetTimeZoneIdOrDefaultFromTemplate(TimeZoneActiveDirectoryMapping foundMapping)
        {
            if (foundMapping.TimeZoneId.HasValue && foundMapping.TimeZoneId > 0)
            {
                return foundMapping.TimeZoneId.Value;
            }
            
            return _defaultTimeZoneId;
        }


        /// <summary>
        /// The conditional binds after &amp;&amp;, so the mapping's flag is used only when its
        /// TimeZoneId is above zero. For example, a mapping with TimeZoneId 0 and flag false
        /// resolves to _defaultTimeZoneId and flag true, while TimeZoneId 5 with flag false gives 5
        /// and false.
        /// </summary>
        private static bool GetDoesTimeZoneHonorDaylightSavingTimeOrDefaultFromTemplate(TimeZoneActiveDirectoryMapping foundMapping) =>
            foundMapping.TimeZoneId > 0
            && foundMapping.DoesTimeZoneHonorDaylightSavingTime.HasValue
                ? foundMapping.DoesTimeZoneHonorDaylightSavingTime.Value
                : _defaultDoesTimeZoneHonorDaylightSavingTime;

        /// <summary>
        /// Private extension used by ResolveSingleUser to decide whether a found mapping is usable.
        /// </summary>
        private static bool IsMappingSet(this TimeZoneActiveDirectoryMapping mapping) =>
            mapping.TimeZoneId.HasValue
            && mapping.DoesTimeZoneHonorDaylightSavingTime.HasValue;

        public static IActiveDirectoryResolutionContainer Resolve(
            IResolverDependencyContainer resolverDependencyContainer
        ) =>
            resolverDependencyContainer
                .TracingInteractor
                .ExecuteFuncWithBeforeAndAfterTraceSteps(
                    () => new ActiveDirectoryResolutionContainer(
                        resolverDependencyContainer.ActiveDirectoryResolutionContainer,
                        ResolveUserSet(resolverDependencyContainer.ActiveDirectoryResolutionContainer)
                    ), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory
                );
    }
}
