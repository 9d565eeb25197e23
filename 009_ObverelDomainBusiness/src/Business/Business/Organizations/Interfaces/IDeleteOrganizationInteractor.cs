/*
 * Declares deleting an organization, naming the organization its users take as their new primary
 * one.
 */
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Organizations.Interfaces;

public interface IDeleteOrganizationInteractor
{
    Task<ServiceLayerResponse<int>> Delete(int targetOrganizationId, int usersNewPrimaryOrganizationId,
        string initiatingUser);
}
