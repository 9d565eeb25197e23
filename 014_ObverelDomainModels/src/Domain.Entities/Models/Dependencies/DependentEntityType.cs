namespace Obverel.Domain.Models.Dependencies
{
    public enum DependentEntityType
    {
        UdfListItem,
    }
}
