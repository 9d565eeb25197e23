using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;

/// <summary>
/// Create company repository
/// </summary>
public interface ICreateOrganizationRepository
{
    /// <summary>
    /// Create a Organization/Company
    /// </summary>
    /// <param name="organization">The organization to be created</param>
    /// <returns>int ID of company created</returns>
    Task<int> CreateOrganization(CreateOrganization organization, string initiatingUser);
}
