/*
 * Holds an Active Directory mapping of type HomePage that also stores an optional home page id.
 */
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class HomePageActiveDirectoryMapping : ActiveDirectoryMapping, IUsableWithCommonMappingResolvers
    {
        public int? HomePageId { get; }

        public HomePageActiveDirectoryMapping(
            int templateAdParameterId,
            int templateId,
            string templateGroup,
            string templateRawValue,
            int? homePageId)
            : base(templateAdParameterId, templateId, MappingType.HomePage, templateGroup, templateRawValue)
        {
            // No check is made, so HomePageId may be null.
            HomePageId = homePageId;
        }
    }
}
