/*
 * Declares how an authentication provider's mappings are kept, with a matching set of calls for
 * each mapping kind: template, organization, location, department and user property. Each kind can
 * be listed for a provider Guid, inserted or updated (both returning a Guid), and deleted by
 * mapping id together with the acting user's id. A few system-wide lookups sit alongside these:
 * the mappable user properties, the system button colors and whether ADFS single sign-on should
 * occur.
 */
using Obverel.Domain.Models.AuthenticationProvider;

namespace Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;

public interface IAuthenticationProviderMappingRepository
{
    Task Delete(Guid id, string initiatingUser);
    Task<IEnumerable<TemplateMapping>> GetTemplateMappingsForProvider(Guid providerId);
    /// <summary>
    /// A second template query for the same provider, separate from GetTemplateMappingsForProvider;
    /// templates are the only mapping kind with this extra variant.
    /// </summary>
    Task<IEnumerable<TemplateMapping>> GetAvailableTemplateMappingsForProvider(Guid providerId);
    Task DeleteTemplateMapping(Guid mappingId, string userId);
    Task<Guid> InsertTemplateMapping(InsertTemplateMapping mapping);
    Task<Guid> UpdateTemplateMapping(InsertTemplateMapping mapping);
    Task<IEnumerable<OrganizationMapping>> GetOrganizationMappingsForProvider(Guid providerId);
    Task<Guid> InsertOrganizationMapping(InsertOrganizationMapping mapping);
    Task<Guid> UpdateOrganizationMapping(InsertOrganizationMapping mapping);
    Task DeleteOrganizationMapping(Guid mappingId, string userId);
    Task<IEnumerable<LocationMapping>> GetLocationMappingsForProvider(Guid providerId);
    Task<Guid> InsertLocationMapping(InsertLocationMapping mapping);
    Task<Guid> UpdateLocationMapping(InsertLocationMapping mapping);
    Task DeleteLocationMapping(Guid mappingId, string userId);
    Task<IEnumerable<DepartmentMapping>> GetDepartmentMappingsForProvider(Guid providerId);
    Task<Guid> InsertDepartmentMapping(InsertDepartmentMapping mapping);
    Task<Guid> UpdateDepartmentMapping(InsertDepartmentMapping mapping);
    Task DeleteDepartmentMapping(Guid mappingId, string userId);
    Task<IEnumerable<UserPropertyMapping>> GetUserPropertyMappingsForProvider(Guid providerId);
    /// <summary>
    /// Insert and update for user properties take the UserPropertyMapping type itself, where the
    /// other kinds take a separate Insert shape.
    /// </summary>
    Task<Guid> InsertUserPropertyMapping(UserPropertyMapping mapping);
    Task<Guid> UpdateUserPropertyMapping(UserPropertyMapping mapping);
    Task DeleteUserPropertyMapping(Guid mappingId, string userId);
    Task<IEnumerable<MappableUserProperty>> GetMappableUserProperties();
    Task<ButtonColors> GetSystemButtonColors();
    Task<bool> DetermineIfAdfsSsoShouldOccur();
}
