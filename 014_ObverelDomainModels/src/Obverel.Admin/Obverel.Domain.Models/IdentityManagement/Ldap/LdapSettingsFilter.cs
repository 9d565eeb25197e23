/*
 * Paged, sortable conditions with one field filter per LdapSettings property, each typed to match:
 * FloatFilter for the double SearchOrder, GuidFilter for PasswordId, BooleanFilter for the
 * nullable UseSsl flag and IntFilter for the ports.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.IdentityManagement.Ldap;

public class LdapSettingsFilter : FilterBase<LdapSettingsSortOptions>
{
    public IntFilter Id { get; set; }
    public StringFilter Server { get; set; }
    public StringFilter Domain { get; set; }
    public StringFilter AdminId { get; set; }
    public StringFilter UserId { get; set; }
    public FloatFilter SearchOrder { get; set; }
    public BooleanFilter UseSsl { get; set; }
    public IntFilter SslPort { get; set; }
    public IntFilter GcsslPort { get; set; }
    public GuidFilter PasswordId { get; set; }
    public ReferencedEntityStringIdFilter ModifiedBy { get; set; }
    public BooleanFilter IsActive { get; set; }
}
