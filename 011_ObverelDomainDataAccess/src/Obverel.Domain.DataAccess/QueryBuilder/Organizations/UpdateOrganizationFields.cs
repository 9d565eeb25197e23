/*
 * Holds two groups of string constants used when an organization is patched: the [Organizations]
 * column names that are written, and the property paths of the incoming patch document. Each value
 * is produced by nameof, so renaming a constant also changes the string it carries and therefore
 * the column or path it matches.
 */
namespace Obverel.Domain.DataAccess.QueryBuilder.Organizations;

/// <summary>
/// Names used when an organization is patched: the [Organizations] columns that are written and
/// the patch document paths they are read from.
/// </summary>
internal static class UpdateOrganizationFields
{
    // Columns
    public const string OrganizationName = nameof(OrganizationName);
    /// <summary>
    /// Per CoreOrganizationFields, OrgContactPerson, EmailFromName, EmailFromAddress and OrgEmail
    /// are the columns behind the ContactPerson, ReplyToEmailName, ReplyToEmailAddress and Email
    /// patch paths below.
    /// </summary>
    public const string OrgContactPerson = nameof(OrgContactPerson);
    public const string Address1 = nameof(Address1);
    public const string Address2 = nameof(Address2);
    public const string City = nameof(City);
    public const string State = nameof(State);
    public const string Zip = nameof(Zip);
    public const string Phone = nameof(Phone);
    public const string InternalIssues = nameof(InternalIssues);
    public const string Note = nameof(Note);
    public const string EmailFromName = nameof(EmailFromName);
    public const string EmailFromAddress = nameof(EmailFromAddress);
    public const string OrgEmail = nameof(OrgEmail);
    public const string OrgUDef1 = nameof(OrgUDef1);
    public const string OrgUDef2 = nameof(OrgUDef2);
    public const string OrgUDef3 = nameof(OrgUDef3);
    public const string OrgUDef4 = nameof(OrgUDef4);
    public const string OrgUDef5 = nameof(OrgUDef5);
    public const string OrgUDefDate1 = nameof(OrgUDefDate1);
    public const string OrgUDefDate2 = nameof(OrgUDefDate2);
    /// <summary>
    /// These five hold the list ids of the user-defined list fields, next to the five text and two
    /// date columns above.
    /// </summary>
    public const string OrgUDefId1 = nameof(OrgUDefId1);
    public const string OrgUDefId2 = nameof(OrgUDefId2);
    public const string OrgUDefId3 = nameof(OrgUDefId3);
    public const string OrgUDefId4 = nameof(OrgUDefId4);
    public const string OrgUDefId5 = nameof(OrgUDefId5);

    // Patch paths
    public const string Name = nameof(Name);
    /// <summary>
    /// WebAddress and EmailDomain appear here only as patch paths; this class gives no column
    /// constant for either of them.
    /// </summary>
    public const string ContactPerson = nameof(ContactPerson);
    public const string WebAddress = nameof(WebAddress);
    public const string EmailDomain = nameof(EmailDomain);
    public const string IsInternal = nameof(IsInternal);
    public const string ReplyToEmailName = nameof(ReplyToEmailName);
    public const string ReplyToEmailAddress = nameof(ReplyToEmailAddress);
    public const string Email = nameof(Email);
    /// <summary>
    /// Udf is a single path constant, while twelve user-defined columns are listed above.
    /// </summary>
    public const string Udf = nameof(Udf);
}
