/*
 * Form fields with explicit, non-contiguous numbers declared out of numeric order, so reordering
 * members is harmless but each number must stay as written; the default 0 names no field.
 */
namespace Obverel.Domain.Models.IssueForm
{
    public enum IssueFormFields
    {
        Asset = 2,
        AssignedTo = 3,
        /// <summary>
        /// SubmittedBy is 64 although declared third; the numbers follow no declaration order.
        /// </summary>
        SubmittedBy = 64,
        Cause = 7,
        Class = 8,
        ConfigItem = 11,
        Description = 12,
        Location = 34,
        CustomRecordTable = 36,
        Note = 55,
        Project = 35,
        Subject = 37,
        LaborHours = 53,
        NextActionedTo = 56,
        Organization = 57,
        Priority = 58,
        RequiredByDate = 60,
        ResponsibleDepartment = 61,
        Severity = 62,
        Solution = 63,
        SubStatus = 65,
        SubType1 = 66,
        SubType2 = 67,
        SubType3 = 68,
        SubType4 = 69,
        TargetDate = 71,
        TaskGroup = 72,
    }
}
