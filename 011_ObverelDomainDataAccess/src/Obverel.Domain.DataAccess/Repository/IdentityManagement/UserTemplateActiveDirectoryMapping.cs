/*
 * Holds an Active Directory mapping whose raw value serves as a user template id.
 */
using System;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class UserTemplateActiveDirectoryMapping : ActiveDirectoryMapping, IUsableWithCommonMappingResolvers
    {
        public string UserTemplateId { get; }

        public UserTemplateActiveDirectoryMapping(
            int templateAdParameterId,
            int templateId,
            string templateGroup,
            string templateRawValue,
            string templateTextValue)
            : base(templateAdParameterId, templateId, MappingType.UserTemplate, templateGroup, templateRawValue)
        {
            // The text value must be non-blank, or ArgumentNullException is thrown, but it is not
            // stored.
            if (string.IsNullOrWhiteSpace(templateTextValue))
                throw new ArgumentNullException(nameof(templateTextValue));

            // The id is the raw value kept as a string with no parsing.
            UserTemplateId = templateRawValue;
        }
    }
}
