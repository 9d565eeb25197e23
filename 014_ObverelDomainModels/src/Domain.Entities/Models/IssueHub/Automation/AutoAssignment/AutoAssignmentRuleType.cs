/*
 * Declares short string codes for fields such as organization, location, class, department, issue
 * type, four subtypes, priority, project, time range and weekday.
 */
namespace Obverel.Domain.Models.Automation.AutoAssignment
{
    public static class AutoAssignTypes
    {
        /// <summary>
        /// Most codes are abbreviations, but Class, Priority, TimeRange and DayOfTheWeek equal
        /// their constant's name, so compare values against these exact strings.
        /// </summary>
        public const string Organization = "Org";
        public const string Location = "Loc";
        public const string Class = "Class";
        public const string Department = "Dept";
        public const string IssueType = "Type";
        public const string SubType1 = "Sub1";
        public const string SubType2 = "Sub2";
        public const string SubType3 = "Sub3";
        public const string SubType4 = "Sub4";
        public const string Priority = "Priority";
        public const string Project = "Proj";
        public const string TimeRange = "TimeRange";
        public const string DayOfTheWeek = "DayOfTheWeek";
    }

}
