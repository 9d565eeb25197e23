/*
 * Declares three calls on behalf of the initiating user: a group import from a file attachment, a
 * separate validation call on the same kind of file, and template export in the requested
 * ExportType.
 */
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Export;
namespace Obverel.Domain.Business.Groups.Import.Interfaces;

public interface IGroupImportInteractor
{
    Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser);

    Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser);

    Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type);
}
