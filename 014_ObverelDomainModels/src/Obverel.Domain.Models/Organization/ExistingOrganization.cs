/*
 * Represents a stored organization. It adds to the shared fields its Id, three optional contact
 * user numbers with their display names, audit data, service level and logos.
 */
using System;

namespace Obverel.Domain.Models.Organization;

public class ExistingOrganization : BaseOrganization
{
    public int Id { get; set; }
    public int? ContactUserNumber { get; set; }
    public int? SecondaryContactUserNumber { get; set; }
    public int? TertiaryContactUserNumber { get; set; }
    public int? ModifiedByUserNumber { get; set; }
    /// <summary>
    /// ModifiedDate is nullable. CreatedDate below is not, so it holds DateTime.MinValue when
    /// unset.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }
    public int? CreatedByUserNumber { get; set; }
    public DateTime CreatedDate { get; set; }
    public string CreatedBy { get; set; }
    public string ServiceLevel { get; set; }
    public string ServiceLevelId { get; set; }
    public string ContactUserDisplayName { get; set; }
    public string SecondaryContactUserDisplayName { get; set; }
    public string TertiaryContactUserDisplayName { get; set; }
    public string TitleBarLogo { get; set; }
    public string LeftMenuLogo { get; set; }
    public string ModifiedBy { get; set; }
}
