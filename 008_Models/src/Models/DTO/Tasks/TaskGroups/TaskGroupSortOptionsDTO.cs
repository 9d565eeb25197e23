namespace Obverel.ApiV2.Site.Models.DTO.Tasks.TaskGroups
{
    //note: 'Id' must appear first (see TaskGroupController.cs note)
    public enum TaskGroupSortOptionsDTO
    {
        Id,
        Name,
        DisplayOrder,
        DependencyOrder,
        IsActive,
        CreatedBy,
        CreatedDate,
        ModifiedBy,
        ModifiedDate,
    }
}
