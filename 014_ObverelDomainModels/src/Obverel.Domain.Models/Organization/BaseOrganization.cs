/*
 * Holds the editable organization fields that CreateOrganization, UpdateOrganization and
 * ExistingOrganization share: name, internal flag, contact and address details, reply-to email
 * settings, note and user defined field values.
 */
using System.Collections.Generic;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Organization;

public class BaseOrganization
{
    public string Name { get; set; }
    public bool IsInternal { get; set; }
    public string SiteTitle { get; set; }
    public string ContactPerson { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string WebAddress { get; set; }
    public string EmailDomain { get; set; }
    public string ReplyToEmailName { get; set; }
    public string ReplyToEmailAddress { get; set; }
    /// <summary>
    /// This is never initialized, so it stays null until a caller sets it.
    /// </summary>
    public IEnumerable<UserDefinedFieldValue> Udf { get; set; }
    public string Note { get; set; }
}
