/*
 * Holds an Active Directory mapping carrying a redirect URL. It registers with the base as
 * MappingType.HomePage, and the URL is stored unchecked.
 */
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class RedirectToUrlActiveDirectoryMapping(
        int templateAdParameterId,
        int templateId,
        string templateGroup,
        string templateRawValue,
        string redirectToUrl) : ActiveDirectoryMapping(templateAdParameterId, templateId, MappingType.HomePage, templateGroup, templateRawValue),
                IUsableWithCommonMappingResolvers
    {
        public string RedirectToUrl { get; } = redirectToUrl;
    }
}
