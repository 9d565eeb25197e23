/*
 * Checks a CreateUser request with FluentValidation before a user is created. The constructor
 * registers all rules once. Repositories and the application-parameter interactor are used to
 * confirm that the referenced organization, department, location and Issue Hub tab exist, that the
 * needed features are switched on for the chosen options, and that an agent license is free. The
 * authentication-field rules split on whether the type is the built-in Obverel one. The private
 * static helpers at the end do the repository lookups that the async rules await.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using System.Text.RegularExpressions;


namespace Obverel.Domain.Business.Users.Validators
{
    public class CreateUserValidator : BaseUserValidator<CreateUser>
    {
        /// <summary>
        /// The base constructor receives the organization repository, parameter interactor and user
        /// repository and runs before any rule below is registered.
        /// </summary>
        public CreateUserValidator(IOrganizationRepository organizationRepository, IDepartmentRepository departmentRepository, IUserRepository userRepository, IGroupRepository groupRepository, ILocationsRepository locationsRepository, IApplicationParameterInteractor applicationParameterInteractor, IValidator<PermissionValidationModel> permissionValidation, IIssueHubTabs issueHubTabs) : base(organizationRepository, applicationParameterInteractor, userRepository)
        {
            // The When guard at the end covers the whole chain, so a null or whitespace Id skips
            // every check here, including CanNotBeAdmin, which would otherwise call Trim on null.
            // The regex rejects any character other than word characters, hyphen, dot, parentheses
            // and at sign; for example "j smith" fails on the space. Checking both the user and
            // group repositories keeps a new ID from matching either an existing user or an
            // existing group.
            RuleFor(u => u.Id)
                .Must(CanNotBeAdmin)
                .WithMessage("Can not create user with UserID of Admin.")
                .MaximumLength(50)
                .MustNotContainMatches(new Regex(@"[^\w\-\.\(\)\@]"))
                .DoesNotExist(userRepository, "User or Group")
                .DoesNotExist(groupRepository, "User or Group")
                .When(u => HasValue(u.Id));

            // This rule has no When guard, so every request must name an organization that
            // GetOrganizationAsync returns as non-null.
            RuleFor(u => u.PrimaryOrganizationId)
                .MustAsync(async (id, token) => await OrganizationExists(id, organizationRepository))
                .WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing Organization.");

            // GetValueOrDefault only runs after the When guard has confirmed a value, so the
            // default of 0 is never looked up. The location must be found and the Locations
            // feature must be enabled.
            RuleFor(u => u.LocationIid)
                .DoesExist(async iid => await LocationExists(iid.GetValueOrDefault(), locationsRepository), null, null)
                .WithMessage("{PropertyValue} does not correspond to an active Location")
                .FeatureStateMustMeetCondition(applicationParameterInteractor, feature => feature.IsLocationsEnabled, "Locations are enabled")
                .When(l => l.LocationIid.HasValue);

            // The department is checked only when one is given; the feature must be on and
            // DepartmentExistsInActiveState must find it active.
            RuleFor(u => u.DepartmentId)
                .FeatureStateMustMeetCondition(applicationParameterInteractor, feature => feature.IsDepartmentsEnabled, "Departments are enabled")
                .MustAsync(async (id, token) => await DepartmentExistsInActiveState(id.GetValueOrDefault(), departmentRepository))
                .WithMessage("{PropertyValue} does not correspond to an active Department")
                .When(s => s.DepartmentId.HasValue);

            // Accepts only 1, 2 and 3; 0 and 4 fail.
            RuleFor(u => u.AuthenticationType).LessThan(4).GreaterThan(0);

            // Any authentication type other than Obverel requires the Active Directory feature.
            RuleFor(u => u.AuthenticationType)
                .FeatureStateMustMeetCondition(applicationParameterInteractor, feature => feature.IsActiveDirectoryEnabled, "Active Directory is enabled")
                .When(s => s.AuthenticationType != (int)UserAuthenticationType.Obverel);

            // For non-Obverel users both AuthenticationUserId and AuthenticationSource are
            // required, while the two rules after this one require both to be empty for Obverel
            // users. Each field is therefore either required or forbidden, depending on the type.
            RuleFor(u => u.AuthenticationUserId)
                .NotEmpty()
                .WithMessage("Authentication Source/UserId are both required for non-obverel authenticated users.")
                .When(s => s.AuthenticationType != (int)UserAuthenticationType.Obverel);

            RuleFor(u => u.AuthenticationSource)
                .NotEmpty()
                .WithMessage("Authentication Source/UserId are both required for non-obverel authenticated users.")
                .When(s => s.AuthenticationType != (int)UserAuthenticationType.Obverel);

            RuleFor(u => u.AuthenticationUserId)
                .Empty()
                .WithMessage("Authentication Source/UserId are not allowed for obverel authenticated users.")
                .When(s => s.AuthenticationType == (int)UserAuthenticationType.Obverel);

            RuleFor(u => u.AuthenticationSource)
                .Empty()
                .WithMessage("Authentication Source/UserId are not allowed for obverel authenticated users.")
                .When(s => s.AuthenticationType == (int)UserAuthenticationType.Obverel);


            // Runs only for agents. An inactive agent passes even with no licenses left: with 0
            // remaining and IsActive false, the expression is false || true, which is true.
            RuleFor(u => u.IsAgent)
                .MustAsync(async (createUser, isAgent, cancellationToken) =>
                {
                    return await applicationParameterInteractor.GetRemainingAgentLicenseCount() > 0 || !createUser.IsActive;
                })
                .WithMessage("Not enough Agent licenses to create a new active Agent.")
                .When(s => s.IsAgent);

            // Each home-page choice tied to an optional module is allowed only when that module's
            // feature flag is on.
            RuleFor(u => u.HomePage)
                .FeatureStateMustMeetCondition(applicationParameterInteractor, feature => feature.IsCalendarEnabled, "Calendar is enabled")
                .When(u => u.HomePage == HomePage.IssueHubCalendar);

            RuleFor(u => u.HomePage)
                .FeatureStateMustMeetCondition(applicationParameterInteractor, feature => feature.IsKnowledgeBaseEnabled, "Knowledge Base is enabled")
                .When(u => u.HomePage == HomePage.KnowledgeBase);

            RuleFor(u => u.HomePage)
                .FeatureStateMustMeetCondition(applicationParameterInteractor, feature => feature.IsProjectsEnabled, "Projects is enabled")
                .When(u => u.HomePage == HomePage.ViewProjectSummary || u.HomePage == HomePage.ViewMyProjects);

            // In each rule below, a home page or post-submit redirect target needs the matching
            // permission flag. Sys admins are exempt through the IsSysAdmin == false condition.
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.ViewDashboard)).When(u => u.HomePage == HomePage.Dashboard && u.IsSysAdmin == false)
                .WithMessage("Home Page can not be Dashboard without permission to view Dashboard.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.ViewDashboard)).When(u => u.RedirectAfterIssueSubmit == RedirectAfterIssueSubmit.Dashboard && u.IsSysAdmin == false)
                .WithMessage("Redirect Page can not be Dashboard without permission to view Dashboard.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.ViewCalendar)).When(u => u.HomePage == HomePage.IssueHubCalendar && u.IsSysAdmin == false)
                .WithMessage("Home Page can not be Calendar without permission to view Calendar.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.ViewIssueHub)).When(u => u.RedirectAfterIssueSubmit == RedirectAfterIssueSubmit.Calender && u.IsSysAdmin == false)
                .WithMessage("Redirect Page can not be Issue Hub without permission to view Issue Hub.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.ViewIssueHub)).When(u => u.HomePage == HomePage.IssueHub && u.IsSysAdmin == false)
                .WithMessage("Home Page can not be Issue Hub without permission to view Issue Hub.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.SummaryViewModifyProjects)).When(u => u.HomePage == HomePage.ViewProjectSummary && u.IsSysAdmin == false)
                .WithMessage("Home Page can not be Project Summary without permission to view Projects.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.SummaryViewModifyProjects)).When(u => u.HomePage == HomePage.ViewMyProjects && u.IsSysAdmin == false)
                .WithMessage("Home Page can not be Projects without permission to view Projects.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.SummaryPostReportsViewCompleted)).When(u => u.HomePage == HomePage.ViewReports && u.IsSysAdmin == false)
               .WithMessage("Home Page can not be Reports without permission to view Reports.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.SummaryMyReportsView)).When(u => u.HomePage == HomePage.ViewIssueSearch && u.IsSysAdmin == false)
               .WithMessage("Home Page can not be Issue Search without permission to view Issue Search.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.ViewKnowledgeBase)).When(u => u.HomePage == HomePage.KnowledgeBase && u.IsSysAdmin == false)
               .WithMessage("Home Page can not be Knowledge Base without permission to view Knowledge Base.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.SubmitIssue)).When(u => u.HomePage == HomePage.FindSubmitIssue && u.IsSysAdmin == false)
               .WithMessage("Home Page can not be Submit Issue without permission to Submit Issues.");
            RuleFor(u => u.Permissions).Must(u => u.HasFlag(Permission.SubmitIssue)).When(u => u.RedirectAfterIssueSubmit == RedirectAfterIssueSubmit.SubmitIssue && u.IsSysAdmin == false)
               .WithMessage("Redirect Page can not be Submit Issue without permission to Submit Issues.");

            // Bundles Permissions, IsAgent and IsSysAdmin into a PermissionValidationModel and
            // passes it to the injected validator, so its failures appear in this validator's
            // result.
            RuleFor(u => new PermissionValidationModel(u.Permissions, u.IsAgent, u.IsSysAdmin)).SetValidator(permissionValidation);
            // The chosen tab must be one of the active tab IDs that issueHubTabs returns for this
            // specific user. It is checked only when a tab is set.
            RuleFor(u => u.IssueHubTab)
                .MustAsync(async (createdUser, issueHubTab, CancellationToken) =>
                {
                    var availableIssueHubTabs = await issueHubTabs.GetActiveTabIds(createdUser);
                    return availableIssueHubTabs.Any(t => createdUser.IssueHubTab == t);
                })
                .WithMessage("User can not be assigned Issue Hub View {PropertyValue}")
                .When(u => u.IssueHubTab.HasValue);

            // Email and Sms are each checked only when non-empty, with FluentValidation's
            // AspNetCoreCompatible email mode.
            RuleFor(u => u.Email)
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .When(u => !u.Email.IsNullOrEmpty());

            RuleFor(u => u.Sms)
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .When(u => !u.Sms.IsNullOrEmpty());
        }

        /// <summary>
        /// True for any string with at least one non-whitespace character.
        /// </summary>
        private static bool HasValue(string someString)
        {
            return !string.IsNullOrWhiteSpace(someString);
        }
        /// <summary>
        /// Trims and lowercases before comparing, so " Admin " and "ADMIN" are both rejected.
        /// </summary>
        private static bool CanNotBeAdmin(string userId)
        {
            return userId.Trim().ToLower() != "admin";
        }

        /// <summary>
        /// Searches for active departments with this Id. The result is valid only when the search
        /// reports exactly one item and that item's Id matches, so no match or several matches both
        /// fail.
        /// </summary>
        private static async Task<bool> DepartmentExistsInActiveState(int departmentId, IDepartmentRepository departmentRepository)
        {
            var existingDeps = await departmentRepository.Search(new DepartmentFilter()
            {
                Id = departmentId,
                IsActive = true,
            });
            return existingDeps.TotalItems == 1 && existingDeps.Items.Any(d => d.Id == departmentId);
        }

        /// <summary>
        /// Filters on Iid alone and, as with departments, requires exactly one result whose Iid
        /// matches.
        /// </summary>
        private static async Task<bool> LocationExists(int iid, ILocationsRepository locationsRepository)
        {
            var existingLocation = await locationsRepository.Search(new LocationFilter()
            {
                Iid = iid,
            });
            return existingLocation.TotalItems == 1 && existingLocation.Items.Any(l => l.Iid == iid);
        }

        /// <summary>
        /// A null result from GetOrganizationAsync means the organization does not exist.
        /// </summary>
        private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
        {
            return await organizationRepository.GetOrganizationAsync(organizationId) is not null;
        }
    }
}
