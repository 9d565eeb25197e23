/*
 * Project fields available for sorting, numbered from 0 in declaration order, from Iid at 0 to
 * ModifiedByUserIid at 26.
 */
namespace Obverel.Domain.Models.Projects
{
    public enum ProjectSortOptions
    {
        Iid,
        Id,
        Description,
        Code,
        Title,
        ManagerIid,
        OrganizationIid,
        LocationIid,
        IsOpen,
        CloseDate,
        OpenDate,
        TargetDate,
        IsExclusiveToProjectMembers,
        CategoryIid,
        RequiredByDate,
        EstimatedHours,
        ActualHours,
        EstimatedBudget,
        ActualBudget,
        PercentCompleted,
        SubstatusIid,
        CreatedBy,
        CreatedDate,
        ModifiedBy,
        ModifiedDate,
        /// <summary>
        /// The Iid audit variants are 25 and 26, separate from CreatedBy (21) and ModifiedBy (23).
        /// </summary>
        CreatedByUserIid,
        ModifiedByUserIid

    }
}
