/*
 * Holds an Active Directory mapping carrying a list format string. It registers with the base as
 * MappingType.HomePage, and listFormat is stored without any check.
 */
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class ListFormatActiveDirectoryMapping(
        int templateAdParameterId,
        int templateId,
        string templateGroup,
        string templateRawValue,
        string listFormat) : ActiveDirectoryMapping(templateAdParameterId, templateId, MappingType.HomePage, templateGroup, templateRawValue),
                IUsableWithCommonMappingResolvers
    {
        public string ListFormat { get; } = listFormat;
    }
}
