using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Organization;

/// <summary>
/// An organization user defined field is meant to abstractly represent any user defined field that could be
/// stored in the organization table and related tables that constitute an organization's user defined fields.
/// OrganizationUdfOption combines with this datamodel to represent the one of multiple options for
/// 'most' but not 'all' organization user defined fields. That is, some fields could allow free-form text,
/// numbers, or other miscellaneous information.
/// </summary>
public class OrganizationUdf : UserDefinedFieldValue
{
}
