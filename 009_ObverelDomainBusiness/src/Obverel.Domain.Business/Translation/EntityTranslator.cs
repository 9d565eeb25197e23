/*
 * Builds a table of placeholder tokens such as {relevant.project.title} for one entity and
 * substitutes those tokens into text. SetupTranslation takes an entity type and its id string and
 * seeds the table from a fixed type-to-token map. For many types it then parses the id, fetches
 * the matching record through one of the injected repositories, and adds an id token and a name
 * token. The finished table is stored in one instance field and replaces any earlier table.
 * Translate works only after a setup has completed; it rewrites its input with one
 * case-insensitive regular-expression replace per table entry.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Encoding;
using System.Linq;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Billing.interfaces;
using Obverel.Domain.DataAccess.Repository.KnowledgeBase.Interfaces;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.DataAccess.Repository.Solutions.Interfaces;
using Obverel.Domain.DataAccess.Repository.Causes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Region;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.Group;
using Group = Obverel.Domain.Models.Group.Group;
using Obverel.Domain.Models.SLA.Severities;
using Obverel.Domain.Models.SLA.ServiceLevels;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.Models.Causes;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.Models.ConfigurationItems;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Priorities;
using Obverel.Domain.Models.Solutions;
using Obverel.Domain.Models.Substatuses;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Transactions;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Repository.Billing;
using Obverel.Domain.DataAccess.Repository.AssetManagement;
using Obverel.Domain.DataAccess.Repository.Authentication;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;

namespace Obverel.Domain.Business.Translation
{
    /// <summary>
    /// Holds one translation table per instance, and each completed SetupTranslation call
    /// overwrites it. Code that sets up and translates for several entities on one instance gets
    /// whichever table was published last.
    /// </summary>
    public class EntityTranslator : IEntityTranslator
    {
        /// <summary>
        /// Repositories that SetupTranslation calls to fetch the name, title or other display text
        /// shown beside an entity id. The calls made here are lookups, either by id or through a
        /// filter search.
        /// </summary>
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Turns the raw user id string into an object with Id and Iid members. The User case reads
        /// both members to build its four tokens.
        /// </summary>
        private readonly IUserIdsFactory _userIdsFactory;
        private readonly IIssueRepository _issueRepository;
        private readonly ICalendarRepository _calendarRepository;
        private readonly IProjectRepository _projectRepository;
        private readonly ICauseRepository _causeRepository;
        private readonly IClassRepository _classRepository;
        private readonly IConfigurationItemRepository _configurationItemRepository;
        private readonly IPriorityRepository _priorityRepository;
        private readonly ISolutionRepository _solutionRepository;
        private readonly ISubstatusRepository _substatusRepository;
        private readonly IReportsRepository _reportsRepository;
        private readonly IKnowledgeBaseRepository _knowledgeBaseRepository;
        private readonly IAssetSoftwareRepository _assetSoftwareRepository;
        private readonly IBillingRepository _billingRepository;
        private readonly IAssetLookupsRepository _assetLookupsRepository;
        private readonly IAssetManagementRepository _assetManagementRepository;
        private readonly IAuthenticationProvidersRepository _authenticationProvidersRepository;
        private readonly IADParametersRepository _adParametersRepository;
        private readonly IIncomingEmailKeywordRepository _incomingEmailKeywordRepository;
        private readonly ICustomScreenRepository _customScreenRepository;
        private readonly IIssueTypeRepository _issueTypeRepository;
        private readonly IQuickPickRepository _quickPickRepository;
        private readonly IRecurringIssueRepository _recurringIssueRepository;
        private readonly IPredefinedTaskRepository _predefinedTaskRepository;
        private readonly IGroupRepository _groupRepository;
        private readonly IDepartmentRepository _departmentRepository;
        private readonly IOrganizationRepository _organizationRepository;
        private readonly ILocationsRepository _locationRepository;
        private readonly ISeverityRepository _severityRepository;
        private readonly IServiceLevelRepository _serviceLevelRepository;
        private readonly IServiceLevelAgreementRepository _serviceLevelAgreementRepository;
        private readonly IEscalationRuleRepository _escalationRuleRepository;
        private readonly IRegionsRepository _regionsRepository;
        /// <summary>
        /// Null until the first SetupTranslation call finishes, and Translate throws while it is
        /// null. Each completed setup swaps in a whole new table instead of merging into the old
        /// one.
        /// </summary>
        private IReadOnlyDictionary<string, string> _translations;

        /// <summary>
        /// Entity types whose id token is seeded before any lookup runs. None of these four types
        /// has a case in the SetupTranslation switch, so their table holds just this one token. For
        /// example, Issue with id "42" gives {"{relevant.issue.id}": "42"}. If a switch case later
        /// adds the same token for one of these types, Dictionary.Add throws on the duplicate key.
        /// </summary>
        private readonly Dictionary<EntityType, string> _entityTypeToTokenMapping = new()
        {
            [EntityType.Issue] = "{relevant.issue.id}",
            [EntityType.MenuOption] = "{relevant.menu.id}",
            [EntityType.ColorTheme] = "{relevant.theme.id}",
            [EntityType.SpecialFunctionTable] = "{relevant.specialfunctiontable.id}"
        };

        /// <summary>
        /// Only stores the injected dependencies. No lookup runs and no table exists until
        /// SetupTranslation is awaited.
        /// </summary>
        public EntityTranslator(IUserRepository userRepository, IUserIdsFactory userIdsFactory,
            IIssueRepository issueRepository, ICalendarRepository calendarRepository,
            IProjectRepository projectRepository, ICauseRepository causeRepository, IClassRepository classRepository,
            IConfigurationItemRepository configurationItemRepository, IPriorityRepository priorityRepository,
            ISolutionRepository solutionRepository,
            ISubstatusRepository substatusRepository, IReportsRepository reportsRepository, IKnowledgeBaseRepository knowledgeBaseRepository,
            IAssetSoftwareRepository assetSoftwareRepository, IBillingRepository billingRepository, IAssetLookupsRepository assetLookupsRepository,
            IAssetManagementRepository assetManagementRepository, IAuthenticationProvidersRepository authenticationProvidersRepository,
            IADParametersRepository adParametersRepository, IIncomingEmailKeywordRepository incomingEmailKeywordRepository,
            ICustomScreenRepository customScreenRepository, IIssueTypeRepository issueTypeRepository,
            IQuickPickRepository quickPickRepository, IRecurringIssueRepository recurringIssueRepository,
            IPredefinedTaskRepository predefinedTaskRepository, IGroupRepository groupRepository,
            IDepartmentRepository departmentRepository, IOrganizationRepository organizationRepository,
            ILocationsRepository locationRepository, IServiceLevelRepository serviceLevelRepository,
            IEscalationRuleRepository escalationRuleRepository, ISeverityRepository severityRepository,
            IServiceLevelAgreementRepository serviceLevelAgreementRepository, IRegionsRepository regionsRepository)
        {
            _userRepository = userRepository;
            _userIdsFactory = userIdsFactory;
            _issueRepository = issueRepository;
            _calendarRepository = calendarRepository;
            _projectRepository = projectRepository;
            _causeRepository = causeRepository;
            _classRepository = classRepository;
            _configurationItemRepository = configurationItemRepository;
            _priorityRepository = priorityRepository;
            _solutionRepository = solutionRepository;
            _substatusRepository = substatusRepository;
            _reportsRepository = reportsRepository;
            _knowledgeBaseRepository = knowledgeBaseRepository;
            _assetSoftwareRepository = assetSoftwareRepository;
            _billingRepository = billingRepository;
            _assetLookupsRepository = assetLookupsRepository;
            _assetManagementRepository = assetManagementRepository;
            _authenticationProvidersRepository = authenticationProvidersRepository;
            _adParametersRepository = adParametersRepository;
            _incomingEmailKeywordRepository = incomingEmailKeywordRepository;
            _customScreenRepository = customScreenRepository;
            _issueTypeRepository = issueTypeRepository;
            _quickPickRepository = quickPickRepository;
            _recurringIssueRepository = recurringIssueRepository;
            _predefinedTaskRepository = predefinedTaskRepository;
            _groupRepository = groupRepository;
            _departmentRepository = departmentRepository;
            _organizationRepository = organizationRepository;
            _locationRepository = locationRepository;
            _serviceLevelRepository = serviceLevelRepository;
            _escalationRuleRepository = escalationRuleRepository;
            _severityRepository = severityRepository;
            _serviceLevelAgreementRepository = serviceLevelAgreementRepository;
            _regionsRepository = regionsRepository;
        }

        /// <summary>
        /// Builds the token table for one entity and publishes it for Translate. The id is read
        /// according to the type: int.Parse in the numeric cases, Guid.Parse for OAuth, the ids
        /// factory for User, and as-is for Group. A malformed id throws before anything is
        /// published.
        /// </summary>
        public async Task SetupTranslation(string entityId, EntityType entityType)
        {
            // Starts from a fresh dictionary that already holds the id token when the type is in
            // _entityTypeToTokenMapping, so the switch below only adds to it.
            var builder = GetDictionaryForEntityId(entityType, entityId);

            // A null or empty id skips every lookup and leaves only what GetDictionaryForEntityId
            // seeded. For a type without a seeded token the table is empty, and Translate then
            // returns its input unchanged.
            if (!string.IsNullOrEmpty(entityId))
            {
                // Each case adds an id token holding the id string as given, and most cases also
                // add a name token read from the fetched record. Cases that end with Single()
                // throw InvalidOperationException when the search matches no record or several.
                // Cases using FirstOrDefault() or ?. with ?? fall back to an empty name instead.
                // Types with no case keep only the seeded tokens.
                switch (entityType)
                {
                    // The factory splits the id string into Id and Iid. The encoded token is built
                    // from Id, the number token from Iid, and the display name is looked up by
                    // Iid.
                    case EntityType.User:
                        var userIds = _userIdsFactory.Create(entityId);
                        builder.Add("{relevant.user.id}", entityId);
                        builder.Add("{relevant.user.id.encoded}", LegacyEncoding.UserIdAsUrlParameter.Encode(userIds.Id));
                        builder.Add("{relevant.user.number}", userIds.Iid.ToString());

                        // The display name may be null. The name token then falls back to the Id
                        // string, so it is never left unset here.
                        string? displayName = await _userRepository.GetDisplayName(userIds.Iid);
                        builder.Add("{relevant.user.name}", displayName ?? userIds.Id);
                        break;

                    // For this type the id is a note number. The repository resolves the issue the
                    // note belongs to, so the table carries both the note id and that issue's
                    // number and open state.
                    case EntityType.Issue_Note:
                        var issue = await _issueRepository.GetIssueForNote(int.Parse(entityId));
                        builder.Add("{relevant.note.id}", entityId);
                        builder.Add("{relevant.issue.id}", issue.IssueNumber.ToString());
                        builder.Add("{relevant.issue.isOpen}", issue.IsOpen.ToString());
                        break;

                    // The scheduled report definition is fetched by its int id, and its Name fills
                    // the name token.
                    case EntityType.ReportWriter_ScheduledReport:
                        var scheduledReport = await _reportsRepository.GetScheduledReportDefinition(int.Parse(entityId));
                        builder.Add("{relevant.scheduledReport.id}", entityId);
                        builder.Add("{relevant.scheduledReport.name}", scheduledReport.Name);
                        break;

                    // Knowledge-base articles and categories both go through the same repository,
                    // each with its own token prefix: the article supplies its Title and the
                    // category its Name.
                    case EntityType.KnowledgeBaseArticle:
                        var article = await _knowledgeBaseRepository.GetArticle(int.Parse(entityId));
                        builder.Add("{relevant.knowledgebase.article.id}", entityId);
                        builder.Add("{relevant.knowledgebase.article.title}", article.Title);
                        break;

                    case EntityType.KnowledgeBaseCategory:
                        var category = await _knowledgeBaseRepository.GetCategory(int.Parse(entityId));
                        builder.Add("{relevant.knowledgebase.category.id}", entityId);
                        builder.Add("{relevant.knowledgebase.category.name}", category.Name);
                        break;

                    // A calendar entry is fetched as an event by int id, and its Title becomes the
                    // title token.
                    case EntityType.Calendar:
                        var calendarEntry = await _calendarRepository.GetEventById(int.Parse(entityId));
                        builder.Add("{relevant.calendar.id}", entityId);
                        builder.Add("{relevant.calendar.title}", calendarEntry.Title);
                        break;

                    // Projects, project categories and project substatuses are all read from the
                    // project repository. Only the project case uses a title token; the other two
                    // use name tokens.
                    case EntityType.Project:
                        var project = await _projectRepository.GetProjectById(int.Parse(entityId));
                        builder.Add("{relevant.project.id}", entityId);
                        builder.Add("{relevant.project.title}", project.Title);
                        break;
                    case EntityType.ProjectCategory:
                        var projectCategory = await _projectRepository.GetCategoryById(int.Parse(entityId));
                        builder.Add("{relevant.projectcategory.id}", entityId);
                        builder.Add("{relevant.projectcategory.name}", projectCategory.Name);
                        break;
                    case EntityType.ProjectSubstatus:
                        var projectSubstatus = await _projectRepository.GetProjectSubstatusById(int.Parse(entityId));
                        builder.Add("{relevant.projectsubstatus.id}", entityId);
                        builder.Add("{relevant.projectsubstatus.name}", projectSubstatus.Name);
                        break;

                    // Cause is found through a filter search, not a get-by-id call. The filter
                    // holds an exact IntFilter with the single parsed id, and Single() over the
                    // results throws when the id matches nothing or more than one record.
                    case EntityType.Cause:
                        var causeFilter = new CauseFilter()
                        {
                            Id = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                        };
                        var cause = (await _causeRepository.Search(causeFilter)).Items.Single();
                        builder.Add("{relevant.cause.id}", entityId);
                        builder.Add("{relevant.cause.name}", cause.Name);
                        break;

                    // Class, configuration item, priority and solution all wrap the same exact-id
                    // IntFilter in a root filter's Filter property. As with Cause, Single()
                    // narrows the result and throws unless exactly one record matches.
                    case EntityType.Class:
                        var classFilter = new ClassRootFilter()
                        {
                            Filter = new ClassFilter()
                            {
                                Id = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        var classEntity = (await _classRepository.Search(classFilter)).Items.Single();
                        builder.Add("{relevant.class.id}", entityId);
                        builder.Add("{relevant.class.name}", classEntity.Name);
                        break;

                    case EntityType.ConfigurationItem:
                        var configurationItemFilter = new ConfigurationItemRootFilter()
                        {
                            Filter = new ConfigurationItemFilter()
                            {
                                Id = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        // The token for a configuration item is named item, but it carries the
                        // record's Name.
                        var configurationItem = (await _configurationItemRepository.Search(configurationItemFilter)).Items.Single();
                        builder.Add("{relevant.configurationitem.id}", entityId);
                        builder.Add("{relevant.configurationitem.item}", configurationItem.Name);
                        break;

                    case EntityType.Priority:
                        var priorityFilter = new PriorityRootFilter()
                        {
                            Filter = new PriorityFilter()
                            {
                                Id = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        var priority = (await _priorityRepository.Search(priorityFilter)).Items.Single();
                        builder.Add("{relevant.priority.id}", entityId);
                        builder.Add("{relevant.priority.name}", priority.Name);
                        break;

                    case EntityType.ExistingSolution:
                        var solutionFilter = new SolutionRootFilter()
                        {
                            Filter = new SolutionFilter()
                            {
                                Id = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        var solution = (await _solutionRepository.Search(solutionFilter)).Items.Single();
                        builder.Add("{relevant.solution.id}", entityId);
                        builder.Add("{relevant.solution.name}", solution.Name);
                        break;

                    // Substatus uses a plain GetById lookup. Its Name is read without a null
                    // check, so the repository must return a record for this id.
                    case EntityType.Substatus:
                        var substatus = await _substatusRepository.GetById(int.Parse(entityId));
                        builder.Add("{relevant.substatus.id}", entityId);
                        builder.Add("{relevant.substatus.name}", substatus.Name);
                        break;

                    // License type, software company, software registry and software title each
                    // read a Name from the asset-software repository and write it under their own
                    // token pair.
                    case EntityType.AssetManagement_LicenseType:
                        var assetSoftwareLicenseType = await _assetSoftwareRepository.GetLicenseType(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.licenseType.id}", entityId);
                        builder.Add("{relevant.assetManagement.licenseType.name}", assetSoftwareLicenseType.Name);
                        break;

                    case EntityType.AssetManagement_SoftwareCompany:
                        var assetSoftwareCompany = await _assetSoftwareRepository.GetSoftwareCompany(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.softwareCompany.id}", entityId);
                        builder.Add("{relevant.assetManagement.softwareCompany.name}", assetSoftwareCompany.Name);
                        break;

                    case EntityType.AssetManagement_SoftwareRegistry:
                        var assetSoftwareRegistry = await _assetSoftwareRepository.GetSoftwareRegistry(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.softwareRegistry.id}", entityId);
                        builder.Add("{relevant.assetManagement.softwareRegistry.name}", assetSoftwareRegistry.Name);
                        break;

                    case EntityType.AssetManagement_SoftwareTitle:
                        var assetSoftwareTitle = await _assetSoftwareRepository.GetSoftwareTitle(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.softwareTitle.id}", entityId);
                        builder.Add("{relevant.assetManagement.softwareTitle.name}", assetSoftwareTitle.Name);
                        break;

                    // A software purchase fills the same name token as the SoftwareTitle case,
                    // using the purchase's TitleName. A template can therefore use
                    // {relevant.assetManagement.softwareTitle.name} for either type.
                    case EntityType.AssetManagement_SoftwarePurchase:
                        var softwarePurchase = await _assetSoftwareRepository.GetSoftwarePurchase(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.softwarePurchase.id}", entityId);
                        builder.Add("{relevant.assetManagement.softwareTitle.name}", softwarePurchase.TitleName);
                        break;

                    // The product may come back null. Its name token then becomes an empty string
                    // instead of throwing.
                    case EntityType.Billing_ProductService:
                        var product = await _billingRepository.GetProductServiceById(int.Parse(entityId));
                        builder.Add("{relevant.product.id}", entityId);
                        builder.Add("{relevant.product.name}", product?.Name ?? "");
                        break;

                    // Customer organization, incoming-email mailbox, incoming-email exclude text
                    // and auto-assignment rule each add only their id token, without calling a
                    // repository.
                    case EntityType.Billing_CustomerOrganization:
                        builder.Add("{relevant.customerorganization.id}", entityId);
                        break;

                    // Asset type, asset status, asset location, manufacturer, operating system,
                    // approval status and vendor all come from the asset-lookups repository. Each
                    // reads Name without a null check.
                    case EntityType.AssetManagement_AssetType:
                        var assetType = await _assetLookupsRepository.GetAssetType(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.assetType.id}", entityId);
                        builder.Add("{relevant.assetManagement.assetType.name}", assetType.Name);
                        break;

                    case EntityType.AssetManagement_ValueList:
                        await _assetLookupsRepository.GetAssetTypeValueList(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.valueList.id}", entityId);
                        break;

                    case EntityType.AssetManagement_AssetStatus:
                        var assetStatus = await _assetLookupsRepository.GetAssetStatus(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.assetStatus.id}", entityId);
                        builder.Add("{relevant.assetManagement.assetStatus.name}", assetStatus.Name);
                        break;

                    case EntityType.AssetManagement_Location:
                        var assetLocation = await _assetLookupsRepository.GetAssetLocation(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.location.id}", entityId);
                        builder.Add("{relevant.assetManagement.location.name}", assetLocation.Name);
                        break;

                    case EntityType.AssetManagement_Manufacturer:
                        var manufacturer = await _assetLookupsRepository.GetManufacturer(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.manufacturer.id}", entityId);
                        builder.Add("{relevant.assetManagement.manufacturer.name}", manufacturer.Name);
                        break;

                    case EntityType.AssetManagement_OperatingSystem:
                        var operatingSystem = await _assetLookupsRepository.GetOperatingSystem(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.operatingSystem.id}", entityId);
                        builder.Add("{relevant.assetManagement.operatingSystem.name}", operatingSystem.Name);
                        break;

                    case EntityType.AssetManagement_ApprovalStatus:
                        var approvalStatus = await _assetLookupsRepository.GetApprovalStatus(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.approvalStatus.id}", entityId);
                        builder.Add("{relevant.assetManagement.approvalStatus.name}", approvalStatus.Name);
                        break;

                    case EntityType.AssetManagement_Vendor:
                        var vendor = await _assetLookupsRepository.GetVendor(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.vendor.id}", entityId);
                        builder.Add("{relevant.assetManagement.vendor.name}", vendor.Name);
                        break;

                    // A single asset is read from the asset-management repository rather than the
                    // lookups repository used by the cases above.
                    case EntityType.AssetManagement_Asset:
                        var asset = await _assetManagementRepository.GetAsset(int.Parse(entityId));
                        builder.Add("{relevant.assetManagement.asset.id}", entityId);
                        builder.Add("{relevant.assetManagement.asset.name}", asset.Name);
                        break;

                    // The second token carries the server field, not a name. A missing record
                    // gives an empty string.
                    case EntityType.ActiveDirectoryServer:
                        var adParameter = await _adParametersRepository.GetById(int.Parse(entityId));
                        builder.Add("{relevant.activedirectory.server.id}", entityId);
                        builder.Add("{relevant.activedirectory.server}", adParameter?.Server ?? "");
                        break;

                    // Authentication providers are keyed by Guid, so the id must be in a form
                    // Guid.Parse accepts, such as 32 hex digits with hyphens. Anything else throws
                    // FormatException.
                    case EntityType.OAuth:
                        var provider = await _authenticationProvidersRepository.GetById(Guid.Parse(entityId));
                        builder.Add("{relevant.oauth.id}", entityId);
                        builder.Add("{relevant.oauth.name}", provider.Name);
                        break;

                    case EntityType.IncomingEmailMailbox:
                        builder.Add("{relevant.incomingemail.mailbox.id}", entityId);
                        break;

                    // The keyword text fills the name token. A missing record yields an empty
                    // string.
                    case EntityType.IncomingEmailKeyword:
                        var keyword = await _incomingEmailKeywordRepository.GetById(int.Parse(entityId));
                        builder.Add("{relevant.incomingemail.keyword.id}", entityId);
                        builder.Add("{relevant.incomingemail.keyword.name}", keyword?.Keyword ?? "");
                        break;

                    case EntityType.IncomingEmailExcludetext:
                        builder.Add("{relevant.incomingemail.excludetext.id}", entityId);
                        break;

                    // The custom screen's Name, or an empty string when no record is found, fills
                    // the name token.
                    case EntityType.CustomScreen:
                        var customScreen = await _customScreenRepository.GetById(int.Parse(entityId));
                        builder.Add("{relevant.customscreen.id}", entityId);
                        builder.Add("{relevant.customscreen.name}", customScreen?.Name ?? "");
                        break;

                    // Issue types are filtered on Iid rather than Id. Because FirstOrDefault is
                    // used, an unmatched id gives an empty name instead of an exception.
                    case EntityType.IssueType:
                        var issueFilter = new IssueTypeRootFilter()
                        {
                            Filter = new IssueTypeFilter()
                            {
                                Iid = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        var issueType = (await _issueTypeRepository.Search(issueFilter)).Items.FirstOrDefault();
                        builder.Add("{relevant.issuetype.id}", entityId);
                        builder.Add("{relevant.issuetype.name}", issueType?.Name ?? "");
                        break;

                    // Quick picks, recurring issues, predefined tasks and task groups all tolerate
                    // a missing record and emit an empty name.
                    case EntityType.QuickPick:
                        var quickPick = await _quickPickRepository.GetById(int.Parse(entityId));
                        builder.Add("{relevant.quickpick.id}", entityId);
                        builder.Add("{relevant.quickpick.name}", quickPick?.Name ?? "");
                        break;

                    case EntityType.RecurringIssue:
                        var recurringIssue = await _recurringIssueRepository.GetById(int.Parse(entityId));
                        builder.Add("{relevant.recurringissue.id}", entityId);
                        builder.Add("{relevant.recurringissue.name}", recurringIssue?.Name ?? "");
                        break;

                    case EntityType.PredefinedTask:
                        var task = await _predefinedTaskRepository.GetTaskById(int.Parse(entityId));
                        builder.Add("{relevant.predefinedtask.id}", entityId);
                        builder.Add("{relevant.predefinedtask.name}", task?.Name ?? "");
                        break;

                    // Task groups are read from the predefined-task repository through
                    // GetGroupById, next to the tasks themselves.
                    case EntityType.TaskGroup:
                        var taskGroup = await _predefinedTaskRepository.GetGroupById(int.Parse(entityId));
                        builder.Add("{relevant.taskgroup.id}", entityId);
                        builder.Add("{relevant.taskgroup.name}", taskGroup?.Name ?? "");
                        break;

                    // Locations are filtered on Iid. The location.id token carries the record's
                    // own Id, not entityId, and is empty when nothing matches, while location.iid
                    // falls back to entityId. For example, id "7" with no match gives id "", iid
                    // "7" and name "".
                    case EntityType.Location:
                        var locationFilter = new LocationFilter
                        {
                            Iid = new IntFilter { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                        };
                        // Items?. tolerates a null item list as well as an empty one; both lead to
                        // the empty-string fallbacks below.
                        var location = (await _locationRepository.Search(locationFilter)).Items?.FirstOrDefault();
                        builder.Add("{relevant.location.id}", location?.Id ?? "");
                        builder.Add("{relevant.location.iid}", location?.Iid.ToString() ?? entityId);
                        builder.Add("{relevant.location.name}", location?.Name ?? "");
                        break;

                    // Unlike Location, the region.id token is always entityId itself, and only the
                    // name depends on whether a region matched.
                    case EntityType.Region:
                        var regionFilter = new RegionFilter
                        {
                            Iid = new IntFilter { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                        };

                        var region = (await _regionsRepository.Search(regionFilter)).Items?.FirstOrDefault();
                        builder.Add("{relevant.region.id}", entityId);
                        builder.Add("{relevant.region.name}", region?.Name ?? "");
                        break;

                    // The organization is fetched by int id, and a null result gives an empty
                    // name.
                    case EntityType.Organization:
                        var organization = await _organizationRepository.GetOrganizationAsync(int.Parse(entityId));
                        builder.Add("{relevant.organization.id}", entityId);
                        builder.Add("{relevant.organization.name}", organization?.Name ?? "");
                        break;

                    // Each organization user-defined list option exposes DisplayText, which fills
                    // the option's text token.
                    case EntityType.Organization_Udf1_Option:
                        var orgUdf1Option = await _organizationRepository.GetUdfListOneOptionById(int.Parse(entityId));
                        builder.Add("{relevant.organization.udf1.option.id}", entityId);
                        builder.Add("{relevant.organization.udf1.option.text}", orgUdf1Option?.DisplayText ?? "");
                        break;

                    // The Udf2 to Udf5 cases assign to the orgUdf1Option variable declared in the
                    // Udf1 case. All switch sections share one scope, so redeclaring the variable
                    // would not compile. Each case still calls its own list getter and writes its
                    // own udfN tokens.
                    case EntityType.Organization_Udf2_Option:
                        orgUdf1Option = await _organizationRepository.GetUdfListTwoOptionById(int.Parse(entityId));
                        builder.Add("{relevant.organization.udf2.option.id}", entityId);
                        builder.Add("{relevant.organization.udf2.option.text}", orgUdf1Option?.DisplayText ?? "");
                        break;

                    case EntityType.Organization_Udf3_Option:
                        orgUdf1Option = await _organizationRepository.GetUdfListThreeOptionById(int.Parse(entityId));
                        builder.Add("{relevant.organization.udf3.option.id}", entityId);
                        builder.Add("{relevant.organization.udf3.option.text}", orgUdf1Option?.DisplayText ?? "");
                        break;

                    case EntityType.Organization_Udf4_Option:
                        orgUdf1Option = await _organizationRepository.GetUdfListFourOptionById(int.Parse(entityId));
                        builder.Add("{relevant.organization.udf4.option.id}", entityId);
                        builder.Add("{relevant.organization.udf4.option.text}", orgUdf1Option?.DisplayText ?? "");
                        break;

                    case EntityType.Organization_Udf5_Option:
                        orgUdf1Option = await _organizationRepository.GetUdfListFiveOptionById(int.Parse(entityId));
                        builder.Add("{relevant.organization.udf5.option.id}", entityId);
                        builder.Add("{relevant.organization.udf5.option.text}", orgUdf1Option?.DisplayText ?? "");
                        break;

                    // Departments are filtered on Id, not Iid, and FirstOrDefault gives an empty
                    // name when nothing matches.
                    case EntityType.Department:
                        var departmentFilter = new DepartmentFilter
                        {
                            Id = new IntFilter { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                        };
                        var department = (await _departmentRepository.Search(departmentFilter)).Items?.FirstOrDefault();
                        builder.Add("{relevant.department.id}", entityId);
                        builder.Add("{relevant.department.name}", department?.Name ?? "");
                        break;

                    // The user option cases work like the organization ones. User_Udf2 and
                    // User_Udf3 reuse userUdf1Option for the same shared-scope reason.
                    case EntityType.User_Udf1_Option:
                        var userUdf1Option = await _userRepository.GetUdfListOneOptionById(int.Parse(entityId));
                        builder.Add("{relevant.user.udf1.option.id}", entityId);
                        builder.Add("{relevant.user.udf1.option.text}", userUdf1Option?.DisplayText ?? "");
                        break;

                    case EntityType.User_Udf2_Option:
                        userUdf1Option = await _userRepository.GetUdfListTwoOptionById(int.Parse(entityId));
                        builder.Add("{relevant.user.udf2.option.id}", entityId);
                        builder.Add("{relevant.user.udf2.option.text}", userUdf1Option?.DisplayText ?? "");
                        break;

                    case EntityType.User_Udf3_Option:
                        userUdf1Option = await _userRepository.GetUdfListThreeOptionById(int.Parse(entityId));
                        builder.Add("{relevant.user.udf3.option.id}", entityId);
                        builder.Add("{relevant.user.udf3.option.text}", userUdf1Option?.DisplayText ?? "");
                        break;

                    // Group ids are strings passed straight to the repository without parsing. The
                    // id token prefers the stored group's Id and falls back to entityId when no
                    // group is found, and the name comes from DisplayName.
                    case EntityType.Group:
                        Group? group = await _groupRepository.GetByIdAsync(entityId);
                        builder.Add("{relevant.group.id}", group?.Id ?? entityId);
                        builder.Add("{relevant.group.name}", group?.DisplayName ?? "");
                        break;

                    // Severity and service level use the exact-id root filter with Single(), so
                    // both throw unless exactly one record matches.
                    case EntityType.ServiceLevelSeverity:
                        var severityFilter = new SeverityRootFilter()
                        {
                            Filter = new SeverityFilter()
                            {
                                Id = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        var severityEntry = (await _severityRepository.Search(severityFilter)).Items.Single();
                        builder.Add("{relevant.servicelevelseverity.id}", entityId);
                        builder.Add("{relevant.servicelevelseverity.name}", severityEntry?.Name ?? "");
                        break;

                    case EntityType.ServiceLevel:
                        var serviceLevelFilter = new ServiceLevelRootFilter()
                        {
                            Filter = new ServiceLevelFilter()
                            {
                                Id = new IntFilter() { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        var serviceLevelEntry = (await _serviceLevelRepository.Search(serviceLevelFilter)).Items.Single();
                        builder.Add("{relevant.servicelevel.id}", entityId);
                        builder.Add("{relevant.servicelevel.name}", serviceLevelEntry?.Name ?? "");
                        break;

                    // Adds the agreement id first, then finds the agreement with Single() and
                    // follows its ServiceLevelIid to a second Single() search of service levels.
                    // The table then carries the linked service level's id and name under the same
                    // tokens the ServiceLevel case uses.
                    case EntityType.ServiceLevelAgreement:
                        builder.Add("{relevant.servicelevelagreement.id}", entityId);
                        var serviceLevelAgreementRootFilter = new ServiceLevelAgreementRootFilter()
                        {
                            Filter = new ServiceLevelAgreementFilter()
                            {
                                Id = new IntFilter { Type = IntMatchType.Exact, Values = [int.Parse(entityId)] }
                            }
                        };
                        var serviceLevelAgreementEntries = await _serviceLevelAgreementRepository.Search(serviceLevelAgreementRootFilter);
                        var serviceLevelAgreement = serviceLevelAgreementEntries.Items.Single();

                        // Named serviceLevelFilter2 because the ServiceLevel case already declares
                        // serviceLevelFilter in the switch's shared scope.
                        var serviceLevelFilter2 = new ServiceLevelRootFilter()
                        {
                            Filter = new ServiceLevelFilter()
                            {
                                Id = new IntFilter() { Type = IntMatchType.Exact, Values = [serviceLevelAgreement.ServiceLevelIid] }
                            }
                        };
                        var serviceLevelEntry2 = (await _serviceLevelRepository.Search(serviceLevelFilter2)).Items.Single();

                        // The service-level id token comes from the agreement's ServiceLevelIid,
                        // not from entityId. For example, agreement "3" linked to level 8 gives
                        // servicelevelagreement.id "3" and servicelevel.id "8".
                        builder.Add("{relevant.servicelevel.id}", serviceLevelAgreement?.ServiceLevelIid.ToString());
                        builder.Add("{relevant.servicelevel.name}", serviceLevelEntry2?.Name);

                        break;

                    case EntityType.AutoAssignmentRule:
                        builder.Add("{relevant.autoassignmentrule.id}", entityId);
                        break;

                    // The escalation rule is fetched by int id, and a missing rule leaves an empty
                    // name.
                    case EntityType.EscalationRule:
                        var escalationRule = await _escalationRuleRepository.GetById(int.Parse(entityId));
                        builder.Add("{relevant.escalationrule.id}", entityId);
                        builder.Add("{relevant.escalationrule.name}", escalationRule?.Name ?? "");
                        break;
                }
            }

            // The table is published only after the switch completes. If any parse or lookup
            // throws, the previous table, or null, stays in place and Translate keeps using it.
            _translations = builder;
        }

        /// <summary>
        /// Returns a new dictionary on every call, so tokens from one setup never carry into
        /// another. For a type in _entityTypeToTokenMapping, it holds that type's token mapped to
        /// entityId.
        /// </summary>
        private Dictionary<string, string> GetDictionaryForEntityId(EntityType type, string entityId)
        {
            if (_entityTypeToTokenMapping.TryGetValue(type, out var token))
            {
                return new Dictionary<string, string> { { token, entityId } };
            }
            // The empty collection expression creates an empty Dictionary for the declared return
            // type.
            return [];
        }

        /// <summary>
        /// Replaces every token from the current table found in the input and returns the result.
        /// For example, after SetupTranslation("15", EntityType.Project) for a project titled
        /// Alpha, "Project {Relevant.Project.Title} #{relevant.project.id}" becomes "Project Alpha
        /// #15", because matching ignores case.
        /// </summary>
        public string Translate(string input)
        {
            // Enforces the required call order: SetupTranslation must have completed before
            // Translate is called.
            if (_translations == null)
            {
                throw new InvalidOperationException();
            }

            // Aggregate passes the text through one Regex.Replace per table entry, in the
            // dictionary's enumeration order, each working on the previous result. Keys are used
            // as regular-expression patterns and values as replacement strings, so regex rules
            // apply to both. In .NET, a '{' that does not start a quantifier is matched literally.
            // An empty table returns the input unchanged.
            return _translations.Aggregate(input, (current, replacement) => Regex.Replace(current, replacement.Key, replacement.Value, RegexOptions.IgnoreCase));
        }
    }
}
