using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.DataAccess.Repository.Organizations.Import.Interfaces;

/// <summary>
/// Imports a batch in one call, attributing every organization in it to the same initiating user.
/// </summary>
public interface IOrganizationImportRepository
{
    /// <summary>
    /// Imports a list of organizations into the database.
    /// </summary>
    /// <param name="organizationsToImport"></param>
    /// <param name="initiatingUserId"></param>
    /// <returns></returns>
    Task ImportOrganizations(IEnumerable<CreateOrganization> organizationsToImport, string initiatingUserId);
}
