namespace Obverel.Domain.Models.Organization;

/// <summary>
/// This model is one of several possible types of filed-specific values that represent a user-defined
/// field value of a specific type stored in UDF_OPTIONS, USERS_UDF_OPTIONS, INCIDENT_UDF_OPTIONS, etc.
/// </summary>
public class OrganizationUdfOption
{
    /// <summary>
    /// ID of the stored UDF option. This is not the ID of the UDF itself.
    /// </summary>
    public int Id;

    /// <summary>
    /// Display text of the stored UDF option.
    /// </summary>
    public string DisplayText;
}
