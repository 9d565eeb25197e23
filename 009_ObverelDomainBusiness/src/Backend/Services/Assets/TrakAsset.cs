/*
 * Serves program files from a program folder to authorized users. Each public method first checks
 * a claim (GET_TRAK_ASSET or GET_SCAN_PC) through the claims authorizer. It then reads bytes
 * through the file system wrapper from the folder given by the attachment IO wrapper. GetTrakPc
 * zips two files together. The scan variants also build a download file name that embeds the
 * server name, base64-encoded, in brackets. Every method catches exceptions, logs them and returns
 * an Error info response rather than throwing.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using System.Threading.Tasks;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using System.Text;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Assets
{
    public class TrakAssetInteractor : Obverel.Domain.Business.Assets.Interfaces.ZenmeRelAssetInteractor
    {
        private ILogger<TrakAssetInteractor> _logger;
        private IAttachmentIOWrapper _attachmentIOWrapper;
        private IClaimsAuthorizer _claimsAuthorizer;
        private Licensing.Interfaces.IApplicationParameterInteractor _applicationParameterInteractor;
        private IFileSystemWrapper _fileSystemWrapper;

        /// <summary>
        /// The parameters share the fields' names, so the this. prefix is what makes each
        /// assignment reach the field. Without it, every field would stay null.
        /// </summary>
        public TrakAssetInteractor(ILogger<TrakAssetInteractor> _logger, IAttachmentIOWrapper _attachmentIOWrapper, IClaimsAuthorizer _claimsAuthorizer,
                    Licensing.Interfaces.IApplicationParameterInteractor _applicationParameterInteractor, IFileSystemWrapper _fileSystemWrapper)
        {
            this._logger = _logger;
            this._attachmentIOWrapper = _attachmentIOWrapper;
            this._claimsAuthorizer = _claimsAuthorizer;
            this._applicationParameterInteractor = _applicationParameterInteractor;
            this._fileSystemWrapper = _fileSystemWrapper;
        }

        public async Task<ServiceLayerResponse<byte[]>> GetTrakPc(IUserIds initiatingUser)
        {
            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.GET_TRAK_ASSET, initiatingUser))
                {
                    return new ServiceLayerResponse<byte[]>()
                        .AddInfo<Unauthorized>("User does not have permission to access Trak Asset");
                }

                // Both paths come from the same program folder, and GetZip receives them in this
                // order.
                var files = new string[]
                {
                    Path.Combine(_attachmentIOWrapper.GetTrakPcProgramFolderPath(), "TrakAsset.exe"),
                    Path.Combine(_attachmentIOWrapper.GetTrakPcProgramFolderPath(), "Invoke-ADAudits.ps1"),
                }; 

                var trakPcFiles = _fileSystemWrapper.GetZip(files);
                return new ServiceLayerResponse<byte[]>().SetData(trakPcFiles);
            }
            catch (Exception e)
            {
                _logger.Error("Problem retrieving Trak Asset", e);
                return new ServiceLayerResponse<byte[]>().AddInfo<Error>("Could not retrieve Trak Asset");
            }
        }

        /// <summary>
        /// The three scan methods differ only in the file read from disk, the parameter format, the
        /// base name and the extension. For example, GetScanMac reads TrakMac and names the
        /// download ScanMac-[...] with no extension.
        /// </summary>
        public Task<ServiceLayerResponse<(byte[] fileContent, string fileName)>> GetScanPc(IUserIds initiatingUser)
        {
            return GetScanPc(initiatingUser, "TrakAsset.exe", "-su {0}");
        }

        public Task<ServiceLayerResponse<(byte[] fileContent, string fileName)>> GetLegacyScanPc(IUserIds initiatingUser)
        {
            return GetScanPc(initiatingUser, "ScanPC.exe", "{0}");
        }

        public Task<ServiceLayerResponse<(byte[] fileContent, string fileName)>> GetScanMac(IUserIds initiatingUser)
        {
            return GetScanPc(initiatingUser, "TrakMac", "-su {0}", "ScanMac", "");
        }

        /// <summary>
        /// This overload takes three or more arguments, which keeps it distinct from the public
        /// single-argument GetScanPc. By default it names the download ScanPC with an .exe
        /// extension.
        /// </summary>
        private async Task<ServiceLayerResponse<(byte[] fileContent, string fileName)>> GetScanPc(IUserIds initiatingUser,
            string fileNameOnDisk, string parameterFormat, string baseFileName = "ScanPC", string fileExtension = ".exe")
        {
            try
            {
                // This path checks GET_SCAN_PC, whereas GetTrakAsset and GetTrakPc check
                // GET_TRAK_ASSET. The unauthorized message text is the same for both.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.GET_SCAN_PC, initiatingUser))
                {
                    return new ServiceLayerResponse<(byte[] fileContent, string fileName)>()
                        .AddInfo<Unauthorized>("User does not have permission to access Trak Asset");
                }

                var trakPcFileBytes = GetTrakAssetFileBytes(fileNameOnDisk);
                // The parameter read passes null as its fallback. string.Format treats a null
                // argument as empty, so an unset server name still yields a file name, for example
                // one encoding "-su ".
                var serverURL = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.BASE_SERVER_NAME, null);

                // Worked example: a server name srv with the format "-su {0}" gives "-su srv". Its
                // UTF-8 bytes encode to LXN1IHNydg==, so fileName becomes
                // ScanPC-[LXN1IHNydg==].exe.
                var encodedURL = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(string.Format(parameterFormat, serverURL)));
                var fileName = $"{baseFileName}-[{encodedURL}]{fileExtension}";

                return new ServiceLayerResponse<(byte[] fileContent, string fileName)>().SetData((trakPcFileBytes, fileName));
            }
            catch (Exception e)
            {
                _logger.Error("Problem retrieving ScanPc", e);
                return new ServiceLayerResponse<(byte[] fileContent, string fileName)>().AddInfo<Error>("Could not retrieve ScanPc");
            }
        }

        /// <summary>
        /// GetLegacyTrakPc and GetTrakMac both go through GetTrakAsset, differing only in the file
        /// name read.
        /// </summary>
        public Task<ServiceLayerResponse<byte[]>> GetLegacyTrakPc(IUserIds initiatingUser)
        {
            return GetTrakAsset(initiatingUser, "TrakPc.exe");
        }

        public Task<ServiceLayerResponse<byte[]>> GetTrakMac(IUserIds initiatingUser)
        {
            return GetTrakAsset(initiatingUser, "TrakMac");
        }

        private async Task<ServiceLayerResponse<byte[]>> GetTrakAsset(IUserIds initiatingUser, string fileName)
        {
            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.GET_TRAK_ASSET, initiatingUser))
                {
                    return new ServiceLayerResponse<byte[]>()
                        .AddInfo<Unauthorized>("User does not have permission to access Trak Asset");
                }

                var trakPcFileBytes = GetTrakAssetFileBytes(fileName);

                return new ServiceLayerResponse<byte[]>().SetData(trakPcFileBytes);
            }
            catch(Exception e)
            {
                _logger.Error("Problem retrieving Trak Asset", e);
                return new ServiceLayerResponse<byte[]>().AddInfo<Error>("Could not retrieve Trak Asset");
            }
        }

        /// <summary>
        /// This method is shared by the scan and trak paths. Every caller in this class passes a
        /// constant file name, which is joined to the program folder path. Read errors propagate to
        /// the caller's catch block.
        /// </summary>
        private byte[] GetTrakAssetFileBytes(string fileName)
        {
            var trakPcFilePath = Path.Combine(_attachmentIOWrapper.GetTrakPcProgramFolderPath(), fileName);

            return _fileSystemWrapper.GetFileBytes(trakPcFilePath);
        }
    }
}
