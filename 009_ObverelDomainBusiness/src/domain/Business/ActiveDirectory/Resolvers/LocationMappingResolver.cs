/*
 * Gives each Active Directory user in the resolution container a resolved location ID, loading
 * locations from the repository only when the location feature is enabled. For each user it first
 * compares PhysicalDeliveryOfficeName, ignoring case, with each location's Id and then with each
 * location's Name. If neither matches, it looks for a LocationActiveDirectoryMapping that matches
 * the user and whose LocationId is in the loaded set. A match becomes a
 * MappedActiveDirectoryProperty that pairs the source value (office name or template group) with
 * the location Id. ResolveAsync wraps the new user set, together with the original container's
 * properties, in a new ActiveDirectoryResolutionContainer, and every step runs inside the tracing
 * interactor's before/after trace steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Location;

namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    public class LocationMappingResolver : ILocationMappingResolver
    {
        /// <summary>
        /// Only RetrieveAllLocationEntitiesAsync reads this repository, which is why it and its
        /// callers are instance methods while the other helpers are static.
        /// </summary>
        private readonly ILocationsRepository _locationRepository;

        public LocationMappingResolver(ILocationsRepository locationRepository)
        {
            _locationRepository = locationRepository;
        }

        /// <summary>
        /// Guards every later dereference of SearchResultContainer.PhysicalDeliveryOfficeName; it
        /// is called from inside each SingleOrDefault predicate, so it runs, and is traced, once
        /// per location examined.
        /// </summary>
        private static bool DoesResolvableActiveDirectoryUserInstanceHaveANonNullPhysicalDeliveryOfficeName(IResolverDependencyContainer resolverDependencyContainer, ResolvableActiveDirectoryUser resolvableActiveDirectoryUser)
        {
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
                resolvableActiveDirectoryUser != null &&
                resolvableActiveDirectoryUser.SearchResultContainer != null &&
                resolvableActiveDirectoryUser.SearchResultContainer.PhysicalDeliveryOfficeName != null, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        private static MappedActiveDirectoryProperty<string> ResolveLocationMappingForResolvableActiveDirectoryUserUsingPhysicalDeliveryOfficeName(
            IResolverDependencyContainer resolverDependencyContainer,
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<ViewLocation> locationEntitySet)
        {
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
            {
                // Resolve the location entity by PhysicalDeliveryOfficeName
                var locationEntity = ResolveLocationEntityForResolvableActiveDirectoryUserUsingPhysicalDeliveryOfficeName(resolverDependencyContainer, resolvableActiveDirectoryUser, locationEntitySet);
                // A null result here lets the caller's ?? fall through to the Active Directory
                // mapping path.
                if (locationEntity == null)
                {
                    return null;
                }

                // Return the location mapping since the location entity was resolved
                return new MappedActiveDirectoryProperty<string>(resolvableActiveDirectoryUser.SearchResultContainer.PhysicalDeliveryOfficeName, locationEntity.Id);
            }, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        /// <summary>
        /// SingleOrDefault returns null for an empty set and throws InvalidOperationException when
        /// more than one location matches, e.g. two locations whose Names differ only in casing. An
        /// Id match always wins: if the office name "HQ" equals one location's Id and another
        /// location's Name, the first location is returned.
        /// </summary>
        private static ViewLocation ResolveLocationEntityForResolvableActiveDirectoryUserUsingPhysicalDeliveryOfficeName(
            IResolverDependencyContainer resolverDependencyContainer,
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<ViewLocation> locationEntitySet)
        {
            // Prefer ID over Name
            return locationEntitySet.SingleOrDefault(locationEntity => DoesResolvableActiveDirectoryUserInstanceHaveANonNullPhysicalDeliveryOfficeName(resolverDependencyContainer, resolvableActiveDirectoryUser) &&
                locationEntity.Id.AreEqualRegardlessOfCasing(resolvableActiveDirectoryUser.SearchResultContainer.PhysicalDeliveryOfficeName)) ??
                locationEntitySet.SingleOrDefault(locationEntity => DoesResolvableActiveDirectoryUserInstanceHaveANonNullPhysicalDeliveryOfficeName(resolverDependencyContainer, resolvableActiveDirectoryUser) &&
                    locationEntity.Name.AreEqualRegardlessOfCasing(resolvableActiveDirectoryUser.SearchResultContainer.PhysicalDeliveryOfficeName));
        }

        /// <summary>
        /// Returns null either when no mapping matches the user or when the matched mapping's
        /// LocationId is not among the loaded locations; otherwise the template group is paired
        /// with the location's Id.
        /// </summary>
        private static MappedActiveDirectoryProperty<string> ResolveLocationEntityForResolvableActiveDirectoryUserUsingActiveDirectoryMapping(
            IResolverDependencyContainer resolverDependencyContainer,
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<ViewLocation> locationEntitySet)
        {
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
            {
                // Resolve the location via the Active Directory Mapping
                var locationActiveDirectoryMapping = resolverDependencyContainer
                    .ActiveDirectoryResolutionContainer
                    .ActiveDirectoryMappingContainer
                    .LocationActiveDirectoryMappingSet
                    .ResolveOneThatMatchesUser(resolvableActiveDirectoryUser);
                if (locationActiveDirectoryMapping == null)
                {
                    return null;
                }
                var locationEntity = ResolveLocationFromMappingAndEntitySet(locationEntitySet, locationActiveDirectoryMapping);
                if (locationEntity == null)
                {
                    return null;
                }

                // Finally, return the ad mapping template group mapped to the location entity's ID
                return new MappedActiveDirectoryProperty<string>(locationActiveDirectoryMapping.TemplateGroup, locationEntity.Id);
            }, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        /// <summary>
        /// The Id comparison ignores casing; a null mapping makes the predicate false for every
        /// element, so the result is null rather than an exception.
        /// </summary>
        private static ViewLocation ResolveLocationFromMappingAndEntitySet(IEnumerable<ViewLocation> locationEntitySet, LocationActiveDirectoryMapping locationActiveDirectoryMapping)
        {
            return locationEntitySet.SingleOrDefault(locationEntity => locationActiveDirectoryMapping != null && locationEntity.Id.AreEqualRegardlessOfCasing(locationActiveDirectoryMapping.LocationId));
        }

        private static MappedActiveDirectoryProperty<string> ResolveLocationEntityForResolvableActiveDirectoryUser(
            IResolverDependencyContainer resolverDependencyContainer,
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<ViewLocation> locationEntitySet)
        {
            // Combines both strategies over one shared list, so both see the same location
            // snapshot.
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
            {
                // Materialize the locations so we don't have multiple enumerations
                var allLocationEntities = locationEntitySet.EmptyEnumerableIfNull().ToList();

                // First try PhysicalDeliveryOfficeName then by AD mapping
                return ResolveLocationMappingForResolvableActiveDirectoryUserUsingPhysicalDeliveryOfficeName(resolverDependencyContainer, resolvableActiveDirectoryUser, allLocationEntities) ??
                    ResolveLocationEntityForResolvableActiveDirectoryUserUsingActiveDirectoryMapping(resolverDependencyContainer, resolvableActiveDirectoryUser, allLocationEntities);
            }, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        private static ResolvableActiveDirectoryUser GenerateResolvableActiveDirectoryUserWithResolvedLocationId(
            IResolverDependencyContainer resolverDependencyContainer,
            ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<ViewLocation> locationEntitySet)
        {
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
            {
                // Resolve the most applicable location entity and ID since a location instance is found
                var resolvedLocationEntityIdMappedPropertyContainer = ResolveLocationEntityForResolvableActiveDirectoryUser(resolverDependencyContainer, resolvableActiveDirectoryUser, locationEntitySet);
                // Both branches return a clone, so the original user instance in the incoming
                // container is never modified here; only the matched case carries the resolved
                // location ID.
                return resolvedLocationEntityIdMappedPropertyContainer != null ? resolvableActiveDirectoryUser.CloneWithResolvedLocationId(resolvedLocationEntityIdMappedPropertyContainer) : resolvableActiveDirectoryUser.Clone();
            }, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        /// <summary>
        /// Used when the location feature is off: the users are copied into a new list as they are,
        /// with no cloning and no location lookup.
        /// </summary>
        private static IEnumerable<ResolvableActiveDirectoryUser> GenerateResolvableActiveDirectoryUserSetWithoutLocationResolved(IResolverDependencyContainer resolverDependencyContainer)
        {
            return resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(() =>
            {
                return resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet.EmptyEnumerableIfNull().ToList();
            }, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        /// <summary>
        /// Searches with a filter that sets only the sort (Id ascending); a null Items collection
        /// is replaced by an empty list so the later matching never sees null.
        /// </summary>
        private async Task<IEnumerable<ViewLocation>> RetrieveAllLocationEntitiesAsync(IResolverDependencyContainer resolverDependencyContainer)
        {
            return await resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () => 
                (await _locationRepository.Search(new LocationFilter()
                {
                    Sort = new Sort<LocationSortOptions>()
                    {
                        Direction = SortDirection.Ascending,
                        Field = LocationSortOptions.Id
                    }
                })).Items ?? Enumerable.Empty<ViewLocation>().ToList(), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        private async Task<IEnumerable<ResolvableActiveDirectoryUser>> GenerateResolvableActiveDirectoryUserSetWithLocationResolvedAsync(IResolverDependencyContainer resolverDependencyContainer)
        {
            return await resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
            {
                // Query the full location set so it can be used to resolve almost all location entities and ids and so that the mapping container is as complete as possible.
                var locationEntities = await RetrieveAllLocationEntitiesAsync(resolverDependencyContainer);
                var locationEntitySet = locationEntities;

                // Loop through each resolvableUser that was generated and try to find an associated location either:
                // a. by matching the resolvableUser's PhysicalDeliveryOfficeName with a location's ID or name
                // b. by searching for an LocationActiveDirectoryMapping strongly related to the resolvableUser's properties.
                return resolverDependencyContainer
                    .ActiveDirectoryResolutionContainer
                    .ResolvableUserSet
                    .EmptyEnumerableIfNull()
                    .ToList()
                    .Select(resolvableActiveDirectoryUser =>
                        GenerateResolvableActiveDirectoryUserWithResolvedLocationId(resolverDependencyContainer, resolvableActiveDirectoryUser, locationEntitySet))
                    .ToList();
            }, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }

        /// <summary>
        /// The {0} placeholder receives IsLocationFeatureEnabled when the verbose trace below is
        /// written.
        /// </summary>
        private static readonly string _traceMessageTemplateForResolveAsyncMethodCall = typeof(LocationActiveDirectoryMapping).Name + ".ResolveAsync Called with IsLocationFeatureEnabled = {0}";
        public async Task<IActiveDirectoryResolutionContainer> ResolveAsync(IResolverDependencyContainer resolverDependencyContainer)
        {
            // This verbose trace is written before the traced work starts, so the flag value is
            // logged even if resolution later throws.
            resolverDependencyContainer.TracingInteractor.WriteVerboseTraceEvent(_traceMessageTemplateForResolveAsyncMethodCall, Globals.TraceEventID.ActiveDirectory, resolverDependencyContainer.ActiveDirectoryResolutionContainer.IsLocationFeatureEnabled);

            return await resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync<ActiveDirectoryResolutionContainer>(
                async () =>
                {
                    // If the sense is that the Location feature is enabled then attempt to resolve an existing locationEntity for each resolvable user.
                    var resolvableUserSetExpression = resolverDependencyContainer.ActiveDirectoryResolutionContainer.IsLocationFeatureEnabled
                        ? await GenerateResolvableActiveDirectoryUserSetWithLocationResolvedAsync(resolverDependencyContainer)
                        : GenerateResolvableActiveDirectoryUserSetWithoutLocationResolved(resolverDependencyContainer);

                    // Next, return a new ActiveDirectoryResolutionContainer wrapping the resolutionContainer's properties and updated resolvableUserSet.
                    return new ActiveDirectoryResolutionContainer(resolverDependencyContainer.ActiveDirectoryResolutionContainer, resolvableUserSetExpression);
                }, Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);
        }
    }
}
