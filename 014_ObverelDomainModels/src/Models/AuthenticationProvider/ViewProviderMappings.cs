/*
 * Groups every mapping kind for a provider, namely department, template, organization, location
 * and user property mappings, plus the mappable user properties. Each collection starts null, so
 * callers must assign all six.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class ViewProviderMappings
{
    public IEnumerable<DepartmentMapping> Departments { get; set; } = null!;
    public IEnumerable<TemplateMapping> Templates { get; set; } = null!;
    public IEnumerable<OrganizationMapping> Organizations { get; set; } = null!;
    public IEnumerable<LocationMapping> Locations { get; set; } = null!;
    public IEnumerable<UserPropertyMapping> UserProperties { get; set; } = null!;
    public IEnumerable<MappableUserProperty> MappableUserProperties { get; set; } = null!;
}
