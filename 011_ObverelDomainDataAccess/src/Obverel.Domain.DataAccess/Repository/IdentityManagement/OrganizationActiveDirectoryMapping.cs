/*
 * Holds an Active Directory mapping for an organization. The raw value is parsed to an int id, and
 * the text must be non-blank.
 */
using System;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    /// <summary>
    /// Unlike most mappings here, it does not implement IUsableWithCommonMappingResolvers.
    /// </summary>
    public class OrganizationActiveDirectoryMapping : ActiveDirectoryMapping
    {
        public int OrganizationId { get; }
        public string OrganizationName { get; }

        public OrganizationActiveDirectoryMapping(
            int templateAdParameterId,
            int templateId,
            string templateGroup,
            string templateRawValue,
            string templateTextValue)
            : base(templateAdParameterId, templateId, MappingType.Organization, templateGroup, templateRawValue)
        {
            // Whitespace-only text throws ArgumentNullException, the same as null.
            if (string.IsNullOrWhiteSpace(templateTextValue))
                throw new ArgumentNullException(nameof(templateTextValue));

            // A raw value of "7" gives OrganizationId 7. A value such as "7a" throws
            // InvalidCastException.
            var organizationId = Utilities.TryParse<int>(templateRawValue, int.TryParse)
                ?? throw new InvalidCastException("The 'templateRawValue' cannot be converted to an integer OrganizationId.");
            OrganizationId = organizationId;
            OrganizationName = templateTextValue;
        }
    }
}
