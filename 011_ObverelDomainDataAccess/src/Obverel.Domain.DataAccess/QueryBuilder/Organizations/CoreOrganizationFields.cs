/*
 * Maps the names the code uses for organization data to the real column names of the
 * [Organizations] table, as string constants for building queries. Several values differ from
 * their constant names, so a query written from the constant name alone would name a column that
 * does not match.
 */
namespace Obverel.Domain.DataAccess.QueryBuilder.Organizations;

/// <summary>
/// Column names of the [Organizations] table.
/// </summary>
internal static class CoreOrganizationFields
{
    public const string Id = "OrganizationID";
    public const string Name = "OrganizationName";
    public const string Address1 = "Address1";
    public const string Address2 = "Address2";
    public const string City = "City";
    public const string State = "State";
    public const string Zip = "Zip";
    public const string Phone = "Phone";
    public const string WebAddress = "WebAddress";
    /// <summary>
    /// EmailDomain is stored in IemEmailDomain, IsInternal in InternalIssues, and the reply-to name
    /// and address further down in EmailFromName and EmailFromAddress.
    /// </summary>
    public const string EmailDomain = "IemEmailDomain";
    public const string IsInternal = "InternalIssues";
    public const string Note = "Note";
    public const string ContactPerson = "OrgContactPerson";
    public const string Email = "OrgEmail";
    public const string SiteTitle = "SiteTitle";
    public const string ReplyToEmailName = "EmailFromName";
    public const string ReplyToEmailAddress = "EmailFromAddress";
    /// <summary>
    /// The five text fields are OrgUDef1 to OrgUDef5, the five list fields are OrgUDefID1 to
    /// OrgUDefID5, and the two date fields are OrgUDefDate1 and OrgUDefDate2.
    /// </summary>
    public const string Text1 = "OrgUDef1";
    public const string Text2 = "OrgUDef2";
    public const string Text3 = "OrgUDef3";
    public const string Text4 = "OrgUDef4";
    public const string Text5 = "OrgUDef5";
    public const string List1 = "OrgUDefID1";
    public const string List2 = "OrgUDefID2";
    public const string List3 = "OrgUDefID3";
    public const string List4 = "OrgUDefID4";
    public const string List5 = "OrgUDefID5";
    public const string Date1 = "OrgUDefDate1";
    public const string Date2 = "OrgUDefDate2";
    public const string ModifiedBy = "ModifiedBy";
    public const string ModifiedDate = "ModifiedDate";
    public const string CreatedBy = "CreatedBy";
    public const string CreatedDate = "CreatedDate";
}
