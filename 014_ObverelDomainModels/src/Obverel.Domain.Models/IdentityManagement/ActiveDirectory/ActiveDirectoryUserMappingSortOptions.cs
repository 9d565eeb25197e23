namespace Obverel.Domain.Models.IdentityManagement
{
    public enum ActiveDirectoryUserMappingSortOptions
    {
        PropertyName,
        UserDefinedFieldId,
        ModifiedBy
    }
}
