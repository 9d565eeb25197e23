/*
 * Holds an Active Directory mapping of type HomePage that carries home page id, list format and
 * redirect URL together. It does not implement IUsableWithCommonMappingResolvers.
 */
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    /// <summary>
    /// The constructor takes redirectToUrl before listFormat, which is the reverse of the property
    /// order below.
    /// </summary>
    public class UserPropertiesActiveDirectoryMapping(
        int templateAdParameterId,
        int templateId,
        string templateGroup,
        string templateRawValue,
        int? homePageId,
        string redirectToUrl,
        string listFormat) : ActiveDirectoryMapping(templateAdParameterId, templateId, MappingType.HomePage, templateGroup, templateRawValue)
    {
        public int? HomePageId { get; } = homePageId;
        public string ListFormat { get; } = listFormat;
        public string RedirectToUrl { get; } = redirectToUrl;
    }
}
