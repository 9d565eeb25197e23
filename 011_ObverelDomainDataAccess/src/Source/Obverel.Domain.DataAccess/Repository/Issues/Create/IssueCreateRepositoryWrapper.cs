/*
 * Answers the existence, activity and membership checks used when an issue is created, passing
 * each question to one of seventeen injected repositories and returning only a bool or a contract
 * list. Most single-id checks wrap the id in a one-element list and reuse that repository's
 * DoAllExist, so they are true only when that one id is found. Locations, departments, solutions
 * and task groups instead run a search and judge the result by its TotalItems. Users and projects
 * use the repository's own single-id check. The class keeps no state besides the readonly
 * repositories.
 */
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Causes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.DataAccess.Repository.Solutions.Interfaces;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Organization.ServiceContracts;
using Obverel.Domain.Models.Solutions;
using Obverel.Domain.Models.Subtypes;
using Obverel.Domain.Models.Tasks.TaskGroups;

namespace Obverel.Domain.DataAccess.Repository.Issues.Create {
    public class IssueCreateRepositoryWrapper : IIssueCreateRepositoryWrapper {
        private readonly IOrganizationContractsRepository _organizationContractsRepository;
        private readonly IOrganizationRepository _organizationRepository;
        private readonly IUserRepository _userRepository;
        private readonly ILocationsRepository _locationsRepository;
        private readonly IConfigurationItemRepository _configurationItemRepository;
        private readonly IAssetRepository _assetRepository;
        private readonly ISubtypeRepository _subtypeRepository;
        private readonly IDepartmentRepository _departmentRepository;
        private readonly ISeverityRepository _severityRepository;
        private readonly ISubstatusRepository _substatusRepository;
        private readonly IClassRepository _classRepository;
        private readonly IIssueTypeRepository _issueTypeRepository;
        private readonly IPriorityRepository _priorityRepository;
        private readonly ICauseRepository _causeRepository;
        private readonly ITaskGroupRepository _taskGroupRepository;
        private readonly ISolutionRepository _solutionRepository;
        private readonly IProjectRepository _projectRepository;


        /// <summary>
        /// Only stores the repositories; none of them is called during construction.
        /// </summary>
        public IssueCreateRepositoryWrapper(IOrganizationContractsRepository organizationContractsRepository,
            IOrganizationRepository organizationRepository, IUserRepository userRepository,
            ILocationsRepository locationsRepository, IConfigurationItemRepository configurationItemRepository,
            IAssetRepository assetRepository, ISubtypeRepository subtypeRepository,
            IDepartmentRepository departmentRepository, ISeverityRepository severityRepository,
            ISubstatusRepository substatusRepository, IClassRepository classRepository,
            IIssueTypeRepository issueTypeRepository, IPriorityRepository priorityRepository,
            ICauseRepository causeRepository, ITaskGroupRepository taskGroupRepository,
            ISolutionRepository solutionRepository, IProjectRepository projectRepository) {
            _organizationContractsRepository = organizationContractsRepository;
            _organizationRepository = organizationRepository;
            _userRepository = userRepository;
            _locationsRepository = locationsRepository;
            _configurationItemRepository = configurationItemRepository;
            _assetRepository = assetRepository;
            _subtypeRepository = subtypeRepository;
            _departmentRepository = departmentRepository;
            _severityRepository = severityRepository;
            _substatusRepository = substatusRepository;
            _classRepository = classRepository;
            _issueTypeRepository = issueTypeRepository;
            _priorityRepository = priorityRepository;
            _causeRepository = causeRepository;
            _taskGroupRepository = taskGroupRepository;
            _solutionRepository = solutionRepository;
            _projectRepository = projectRepository;
        }

        /// <summary>
        /// Reuses the batch check with a one-element list, so the answer is whether that single
        /// issue type id is found.
        /// </summary>
        public async Task<bool> DoesIssueTypeExist(int iid) {
            return await _issueTypeRepository.DoAllExist(new List<int> { iid });
        }

        public async Task<bool> IsUserMemberOfOrganization(string userId, int organizationId) {
            return await _organizationRepository.IsUserMemberOfOrganization(userId, organizationId);
        }

        /// <summary>
        /// Both filters use EQUAL_TO, so a contract is returned only when its id matches and it
        /// also belongs to the given organization. A contract of another organization gives an
        /// empty list, not an error.
        /// </summary>
        public async Task<List<OrganizationServiceContract>> GetOrganizationContracts(int contractIid,
            int organizationIid) {
            var filter = new OrganizationServiceContractFilter() {
                Id = new IntFilter() {
                    Type = IntMatchType.EQUAL_TO,
                    Values = new List<int>() { contractIid }
                },
                OrganizationId = new IntFilter() {
                    Type = IntMatchType.EQUAL_TO,
                    Values = new List<int>() { organizationIid }
                }
            };

            // Only the Items of the returned page are kept; TotalItems is not looked at.
            var contracts = await _organizationContractsRepository.GetPaged(filter);
            return contracts.Items.ToList();
        }

        public async Task<bool> DoesUserExist(int iid) {
            // The explicit cast means the injected user repository must also implement
            // IExistingEntityRepository<int>; otherwise this line throws InvalidCastException at
            // call time.
            return await ((IExistingEntityRepository<int>) _userRepository).DoesExist(iid);
        }

        public async Task<bool> DoesLocationExist(int iid) {
            // Existence is judged by the search total: any count above zero for the given Iid
            // counts as found.
            var result = await _locationsRepository.Search(new LocationFilter() {
                Iid = iid
            });

            return result.TotalItems > 0;
        }

        public async Task<bool> DoesConfigurationItemExist(int iid) {
            return await _configurationItemRepository.DoAllExist(new List<int> { iid });
        }

        /// <summary>
        /// The whole id collection goes to the repository unchanged, so the answer is a single
        /// all-or-nothing result for the set.
        /// </summary>
        public async Task<bool> DoAllAssetsExist(IEnumerable<int> iids) {
            return await _assetRepository.DoAllExist(iids);
        }

        /// <summary>
        /// The level is passed along, so the same id can be found at one subtype level and not at
        /// another.
        /// </summary>
        public async Task<bool> DoesSubtypeExist(int iid, SubtypeLevel level) {
            return await _subtypeRepository.DoAllExist(new List<int>() { iid }, level);
        }

        /// <summary>
        /// Confirms that the subtype at this level is linked to the given parent id, and is not
        /// only a check that both exist.
        /// </summary>
        public async Task<bool> DoesSubtypeHaveValidParent(int subtypeIid, int parentIid, SubtypeLevel level) {
            return await _subtypeRepository.HasValidParentId(subtypeIid, parentIid, level);
        }

        public async Task<bool> DoesDepartmentExist(int iid) {
            // Same rule as the location check: a search total above zero for this department Id
            // means it exists.
            var result = await _departmentRepository.Search(new DepartmentFilter() {
                Id = iid
            });

            return result.TotalItems > 0;
        }

        public async Task<bool> DoesSeverityExist(int iid) {
            return await _severityRepository.DoAllExist(new List<int> { iid });
        }

        public async Task<bool> DoesSubstatusExist(int iid) {
            return await _substatusRepository.DoAllExist(new List<int> { iid });
        }

        public async Task<bool> DoesClassExist(int iid) {
            return await _classRepository.DoAllExist(new List<int> { iid });
        }

        public async Task<bool> DoesPriorityExist(int iid) {
            return await _priorityRepository.DoAllExist(new List<int> { iid });
        }

        public async Task<bool> DoesCauseExist(int iid) {
            return await _causeRepository.DoAllExist(new List<int> { iid });
        }

        /// <summary>
        /// Returns true only when the number of active matches equals the number of distinct ids
        /// asked for. For ids [3, 3, 5] the distinct count is 2, so the answer is true only when
        /// both 3 and 5 are found active; if 5 is inactive the total is 1 and the result is false.
        /// </summary>
        public async Task<bool> DoTaskGroupsExistInActiveState(IEnumerable<int> taskGroupIids) {
            // The sequence is materialized once, so the same list feeds the filter and the
            // distinct count and a lazy source is not enumerated twice.
            var iidList = taskGroupIids.ToList();
            var filter = new AdvancedTaskGroupFilter() {
                Filter = new TaskGroupFilter() {
                    Id = iidList,
                    IsActive = true
                }
            };

            var activeTaskGroups = await _taskGroupRepository.Search(filter);
            return activeTaskGroups.TotalItems == iidList.Distinct().Count();
        }

        public async Task<bool> DoesSolutionExist(int iid) {
            var filter = new SolutionRootFilter() {
                Filter = new SolutionFilter() {
                    Id = iid
                }
            };

            var results = await _solutionRepository.Search(filter);
            // Requires exactly one match, so a total of 0 or of more than one both give false.
            return results.TotalItems == 1;
        }

        public async Task<bool> DoesProjectExist(int iid) {
            return await _projectRepository.ExistsAsync(iid);
        }
    }
}
