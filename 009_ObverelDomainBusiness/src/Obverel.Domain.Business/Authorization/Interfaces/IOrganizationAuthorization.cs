/*
 * Declares a check of whether a user may view an organization, given its id.
 */
namespace Obverel.Domain.Business.Authorization.Interfaces;
public interface IOrganizationAuthorization {
    Task<bool> CanViewOrganization(int organizationId, string userId);
}
