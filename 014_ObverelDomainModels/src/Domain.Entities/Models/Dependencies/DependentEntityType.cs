namespace Obverel.Domain.Models.Dependencies
{
    public enum DependentEntityType
    {
        /// <summary>
        /// Values are implicit, so UdfListItem is 0 and ReadOnly is 1. Inserting a member above
        /// shifts both.
        /// </summary>
        UdfListItem,

        // Names the other parts use for this enum.
        ReadOnly,
    }
}
