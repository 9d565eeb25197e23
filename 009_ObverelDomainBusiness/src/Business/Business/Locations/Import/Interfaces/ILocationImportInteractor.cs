/*
 * Declares location import from an uploaded file, a validation pass over such a file, and export
 * of an import template as bytes.
 */
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Export;

namespace Obverel.Domain.Business.Locations.Import.Interfaces;

public interface ILocationImportInteractor
{
    Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser);
    Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser);
    Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type);
}
