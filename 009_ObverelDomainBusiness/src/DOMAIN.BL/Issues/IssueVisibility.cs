/*
 * Gathers what is needed to decide which issue data a user may see: the user's details with their
 * licensed permissions, plus which optional application features are switched on.
 * GetAllowedIssueRequirements reads the user from the visibility repository and replaces its
 * Permissions with the value from the application license. It then copies the feature flags from
 * the parameters repository, one by one, into a FeatureState inside the returned settings.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Visibility.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Visibility;

namespace Obverel.Domain.Business.Issues
{
    public class IssueVisibility : IIssueVisibility
    {
        private readonly IIssueVisibilityRepository _issueVisibilityRepository;
        private readonly ICachedParametersRepository _parametersRepository;
        private readonly IApplicationLicense _applicationLicense;

        /// <summary>
        /// All three collaborators are stored as given, and none of them is checked for null here.
        /// </summary>
        public IssueVisibility(IIssueVisibilityRepository issueVisibilityRepository,
            ICachedParametersRepository parametersRepository,
            IApplicationLicense applicationLicense)
        {
            _issueVisibilityRepository = issueVisibilityRepository;
            _parametersRepository = parametersRepository;
            _applicationLicense = applicationLicense;
        }

        public async Task<IssueVisibilitySettings> GetAllowedIssueRequirements(string userId)
        {
            // The repository must return a non-null object, because the next line assigns to its
            // Permissions.
            var userDetails = await _issueVisibilityRepository.GetRequiredUserDetails(userId);
            // Any Permissions value that the repository supplied is overwritten, so the license is
            // the only source of permissions in the result.
            userDetails.Permissions = _applicationLicense.GetApplicationUserPermissionsForUserID(userId);

            // This read starts only after the user lookup completes; the two awaits run one after
            // the other, not in parallel.
            var applicationState = await _parametersRepository.GetApplicationFeatureState();
            // Many flags are copied under different names, for example IsSubTypes1Enabled becomes
            // UseIssueSubTypes and IsNextActionEnabled becomes UseNextActionBy. A new feature flag
            // therefore needs its own assignment here before callers can see it.
            return new IssueVisibilitySettings
            {
                UserDetails = userDetails,
                FeatureVisibility = new FeatureState
                {
                    AllowEmailDistNote = applicationState.AllowSubscribersToAddNotesToIssues,
                    UseIssueSubTypes = applicationState.IsSubTypes1Enabled,
                    UseIssueSubType2 = applicationState.IsSubTypes2Enabled,
                    UseIssueSubType3 = applicationState.IsSubTypes3Enabled,
                    UseIssueSubType4 = applicationState.IsSubTypes4Enabled,
                    UseLocations = applicationState.IsLocationsEnabled,
                    UseNextActionBy = applicationState.IsNextActionEnabled,
                    UseProjects = applicationState.IsProjectsEnabled,
                    UseSla = applicationState.IsSlaEnabled,
                    UseTasks = applicationState.IsTasksEnabled,
                    IsDepartmentBasedOnSubmitter = applicationState.IsDepartmentBasedOnSubmitter,
                    IsDepartmentsEnabled = applicationState.IsDepartmentsEnabled,
                    IsGlobalIssuesEnabled = applicationState.IsGlobalIssuesEnabled,
                    IsCausesEnabled = applicationState.IsCausesEnabled,
                    IsConfigItemsEnabled = applicationState.IsConfigItemsEnabled,
                    IsClassesEnabled = applicationState.IsClassesEnabled,
                    IsRequiredByDateEnabled = applicationState.IsRequiredByDateEnabled,
                    IsResponsibleDepartmentEnabled = applicationState.IsResponsibleDepartmentEnabled,
                    IsSubStatusEnabled = applicationState.IsSubStatusEnabled,
                    IsTargetDateEnabled = applicationState.IsTargetDateEnabled,
                    SystemTimezoneName = applicationState.SystemTimeZoneName,
                    IsCustomRecordTableEnabled = applicationState.IsCustomRecordTableEnabled
                }
            };
        }
    }
}
