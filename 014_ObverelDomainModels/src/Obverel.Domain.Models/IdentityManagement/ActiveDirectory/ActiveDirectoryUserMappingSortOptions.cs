namespace Obverel.Domain.Models.IdentityManagement
{
    public enum ActiveDirectoryUserMappingSortOptions
    {
        PropertyName,
        /// <summary>
        /// UserDefinedFieldName below has this same value, 1.
        /// </summary>
        UserDefinedFieldId,
        ModifiedBy,

        // Names the other parts use for this enum.
        UserDefinedFieldName = UserDefinedFieldId,
    }
}
