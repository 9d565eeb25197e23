using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;

namespace Obverel.Domain.Business.Groups.Import;

/// <summary>
/// Reference data (departments, organizations) shown in the group import template.
/// </summary>
public interface IGroupImportReferenceDataProvider : IReferenceDataProvider
{
}
