using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Export;

namespace Obverel.Domain.Business.Regions.Import.Interfaces;

/// <summary>
/// This exposes methods for importing Regions.
/// </summary>
public interface IRegionImportInteractor
{
    /// <summary>
    /// Validates and imports the given file.
    /// </summary>
    Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser);

    /// <summary>
    /// Validates an import file to determine if it can be imported with no errors.
    /// </summary>
    Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser);

    /// <summary>
    /// Exports the specified type of template for Regions imports.
    /// </summary>
    Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type);
}
