/*
 * Feature switches that a visibility check reads, one bool flag for each optional issue feature
 * (SLA, sub-types 1 to 4, locations, projects, tasks, departments, causes, classes and others),
 * plus the system time zone name.
 */
namespace Obverel.Domain.Models.Issue.Visibility
{
    public class FeatureState
    {
        /// <summary>
        /// The only member that is not a bool flag; it holds a time zone name as text.
        /// </summary>
        public string SystemTimezoneName { get; set; }
        public bool UseSla { get; set; }
        public bool AllowEmailDistNote { get; set; }
        public bool IsDepartmentBasedOnSubmitter { get; set; }
        public bool UseIssueSubTypes { get; set; }
        public bool UseIssueSubType2 { get; set; }
        public bool UseIssueSubType3 { get; set; }
        public bool UseIssueSubType4 { get; set; }
        public bool UseLocations { get; set; }
        public bool UseNextActionBy { get; set; }
        public bool UseProjects { get; set; }
        public bool UseTasks { get; set; }
        public bool IsDepartmentsEnabled { get; set; }
        public bool IsGlobalIssuesEnabled { get; set; }
        public bool IsCausesEnabled { get; set; }
        public bool IsConfigItemsEnabled { get; set; }
        public bool IsClassesEnabled { get; set; }
        public bool IsRequiredByDateEnabled { get; set; }
        public bool IsResponsibleDepartmentEnabled { get; set; }
        public bool IsSubStatusEnabled { get; set; }
        public bool IsTargetDateEnabled { get; set; }
        public bool IsCustomRecordTableEnabled { get; set; }
    }
}
