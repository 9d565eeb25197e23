/*
 * Declares mapping an authorization claim to a setting link string.
 */
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.Menus.interfaces;

public interface IFeatureSettingLinks
{
    string GetSettingLinkForClaim(AuthorizationClaim claim);
}
