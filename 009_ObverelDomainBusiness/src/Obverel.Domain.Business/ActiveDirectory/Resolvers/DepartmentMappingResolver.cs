/*
 * Assigns a department id to each Active Directory user when the department feature is on, and
 * returns a new resolution container with the updated users. The department values from all users
 * are collected first and encoded, and departments whose names match any of them are fetched in
 * one repository search. Each user is then matched by name against that result. If no name
 * matches, the container's department-to-directory mapping rules are tried. The whole pass runs
 * inside before-and-after trace steps, and users with no match are passed through unchanged.
 */
namespace Obverel.Domain.Business.ActiveDirectory.Resolvers
{
    using global::Obverel.Domain.Business.ActiveDirectory.Extensions;
    using global::Obverel.Domain.Business.ActiveDirectory.Interfaces;
    using global::Obverel.Domain.Business.ActiveDirectory.Models;
    using global::Obverel.Domain.Common.ExtensionMethods;
    using global::Obverel.Domain.Common.Interactors;
    using global::Obverel.Domain.DataAccess.Repository;
    using global::Obverel.Domain.DataAccess.Repository.Interfaces;
    using global::Obverel.Domain.DataAccess.Repository.IdentityManagement;
    using global::Obverel.Domain.Models.Department;
    using global::Obverel.Domain.Models.Filters.FieldFilters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    
    public class DepartmentMappingResolver: IDepartmentMappingResolver
    {
        #region Fields (Services)

        private readonly IDepartmentRepository _departmentRepository;

        #endregion

        #region Constructors

        public DepartmentMappingResolver(IDepartmentRepository departmentRepository)
        {
            _departmentRepository = departmentRepository;
        }

        #endregion

        #region Interface Method Implementations (IDepartmentMappingResolver)

        /// <summary>
        /// The entire resolution, including the repository search, runs inside the traced async
        /// call.
        /// </summary>
        public async Task<IActiveDirectoryResolutionContainer> ResolveAsync(IResolverDependencyContainer resolverDependencyContainer) =>
            await resolverDependencyContainer.TracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
                await ResolveDepartmentForAllUsersAsync(resolverDependencyContainer), Domain.Common.Globals.Globals.TraceEventID.ActiveDirectory);

        #endregion

        #region Private Methods

        /// <summary>
        /// Null and empty department values are dropped, so they never reach the search filter.
        /// Duplicate values are kept.
        /// </summary>
        private static IEnumerable<string> GetActiveDirectoryDepartmentValuesFromUsers(IActiveDirectoryResolutionContainer resolutionContainer) =>
            resolutionContainer.ResolvableUserSet.Select(u => u.SearchResultContainer.Department).Where(d => !String.IsNullOrEmpty(d));

        private static ResolvableActiveDirectoryUser GenerateDepartmentResolvedUser(ResolvableActiveDirectoryUser resolvableActiveDirectoryUser,
            IEnumerable<ViewDepartment> departmentEntitySet, IEnumerable<DepartmentActiveDirectoryMapping> departmentActiveDirectoryMappingSet)
            {
                // A match by name takes priority. The mapping rules based on distinguished name
                // and groups are consulted only when no fetched department name matches.
                var mapping = 
                    ResolveDepartmentIdByName(departmentEntitySet, resolvableActiveDirectoryUser.SearchResultContainer.Department)
                    ?? ResolveDepartmentIdByUserDistinguishedNameAndActiveDirectoryGroups(departmentActiveDirectoryMappingSet, resolvableActiveDirectoryUser);
                
                // Returning the same instance leaves any department id the user already had
                // unchanged.
                if (mapping == null)
                    return resolvableActiveDirectoryUser;
                
                return resolvableActiveDirectoryUser.CloneWithResolvedDepartmentId(mapping);
            }

        /// <summary>
        /// The Active Directory value is encoded the same way as for the search, so it can be
        /// compared with stored names. The comparison ignores case under the current culture. The
        /// result records the raw, unencoded Active Directory value as its source, together with
        /// the matched department's id.
        /// </summary>
        private static MappedActiveDirectoryProperty<int?> ResolveDepartmentIdByName(IEnumerable<ViewDepartment> departments, string departmentName)
        {
            var departmentEntity =
                departments.FirstOrDefault(d => String.Equals(d.Name, EncodeDepartmentName(departmentName), StringComparison.CurrentCultureIgnoreCase));
            
            return departmentEntity == null
                ? null
                : new MappedActiveDirectoryProperty<int?>(departmentName, departmentEntity.Id);
        }

        /// <summary>
        /// Null becomes an empty string before encoding, so a user with no department is compared
        /// as an empty encoded name.
        /// </summary>
        private static string EncodeDepartmentName(string departmentName) => global::Obverel.Domain.Encoding.LegacyEncoding.StringAsDoubledApostropheHtml.Encode(departmentName ?? String.Empty);

        /// <summary>
        /// The mapping's TemplateGroup is recorded as the source value and its DepartmentId as the
        /// resolved id.
        /// </summary>
        private static MappedActiveDirectoryProperty<int?> ResolveDepartmentIdByUserDistinguishedNameAndActiveDirectoryGroups(
            IEnumerable<DepartmentActiveDirectoryMapping> departmentMappings, ResolvableActiveDirectoryUser user) =>
                ((departmentMappings.ResolveOneThatMatchesUser(user)) is DepartmentActiveDirectoryMapping departmentMapping)
                ? new MappedActiveDirectoryProperty<int?>(departmentMapping.TemplateGroup, departmentMapping.DepartmentId)
                : null;

        private async Task<List<ViewDepartment>> GetDepartmentEntityListForDepartmentsMatchingActiveDirectoryDepartmentValuesAsync(
            IEnumerable<string> activeDirectoryDepartmentValues, IResolverDependencyContainer resolverDependencyContainer)
        {
            // ToList forces the lazy department-value query to run once before the filter is
            // built.
            var encodedDepartmentValues = activeDirectoryDepartmentValues
                                          .Select(EncodeDepartmentName)
                                          .ToList();

            var departmentFilter = new DepartmentFilter
                                   {
                                       Name = StringFilter.MatchAny(encodedDepartmentValues)
                                   };

            var searchResult = await _departmentRepository.Search(departmentFilter);

            return searchResult.Items.ToList();
        }

        private async Task<IActiveDirectoryResolutionContainer> ResolveDepartmentForAllUsersAsync(IResolverDependencyContainer resolverDependencyContainer)
        {
            // When the feature is off, the same container instance is returned, with no repository
            // call and no cloning.
            if (!resolverDependencyContainer.ActiveDirectoryResolutionContainer.IsDepartmentFeatureEnabled)
                return resolverDependencyContainer.ActiveDirectoryResolutionContainer;
            
            var activeDirectoryDepartmentValues = GetActiveDirectoryDepartmentValuesFromUsers(resolverDependencyContainer.ActiveDirectoryResolutionContainer);
            // One search covers all users, so per-user matching works only on this in-memory list.
            var departments = await GetDepartmentEntityListForDepartmentsMatchingActiveDirectoryDepartmentValuesAsync(activeDirectoryDepartmentValues, resolverDependencyContainer);
            
            var resolvedUsers = resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet
                                .Select(resolvableActiveDirectoryUser => GenerateDepartmentResolvedUser(resolvableActiveDirectoryUser, departments,
                                    resolverDependencyContainer.ActiveDirectoryResolutionContainer.ActiveDirectoryMappingContainer.DepartmentActiveDirectoryMappingSet))
                                .ToList();
            
            return new ActiveDirectoryResolutionContainer(resolverDependencyContainer.ActiveDirectoryResolutionContainer, resolvedUsers);
        }

        #endregion
    }
    
}
