using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;

namespace Obverel.Domain.Business.Locations.Import.Interfaces;

/// <summary>
/// Reference data (organizations, regions) shown in the location import template.
/// </summary>
public interface ILocationImportReferenceDataProvider : IReferenceDataProvider
{
}
