namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters
{
    /// <summary>
    /// What type of matching to perform for the reference filter
    /// </summary>
    public enum CollectionMatchTypeDTO
    {
        // returns parent objects where the collection contains all of the child objects in `values`
        CollectionContainsAllMatchingEntities,

        // returns parent objects where the collection contains one or more of the child object in `values`
        CollectionContainsAtLeastOneMatchingEntity,

        // returns parent objects where the collection contains only the child objects in `values`
        CollectionContainsOnlyMatchingEntities
    }
}
