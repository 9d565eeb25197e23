/*
 * Builds absolute folder paths for attachments, embedded images, reports, logs and other stored
 * files by joining fixed folder names onto a root. Most paths use a base folder: the value of the
 * DETACHED_FILES_PATH feature flag when that flag is set, otherwise the directory two levels above
 * the content root. The email images folder and the program folder always use the two-levels-up
 * root and ignore the flag. The methods only combine strings and never create or check folders.
 */
using Obverel.Domain.Business;
using Obverel.Domain.Business.Attachments.Interfaces;
using Microsoft.AspNetCore.Hosting;
using static Obverel.Domain.Business.Flags;

namespace Obverel.ApiV2.Core.Attachments
{
    public class AttachmentIOWrapper : IAttachmentIOWrapper
    {
        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly IFeatureFlags _featureFlags;

        public AttachmentIOWrapper(IWebHostEnvironment webHostEnvironment,IFeatureFlags featureFlags)
        {
            _webHostEnvironment = webHostEnvironment;
            _featureFlags = featureFlags;
        }

        public string GetEmbeddedImagesFolderPath()
        {
            return Path.Combine(GetBasePath(), "Graphics", "User");
        }

        public string GetEmbeddedEmailImagesFolderPath()
        {
            // Built on the web root, not the base path, so setting DETACHED_FILES_PATH never moves
            // this folder.
            return Path.Combine(GetWebRootPath(), "Graphics", "Email");
        }

        public string GetAttachmentFolderPath()
        {
            return Path.Combine(GetBasePath(), "Attachments");
        }

        public string GetSurveyAttachmentFolderPath()
        {
            return Path.Combine(GetBasePath(), "Survey", "Attachments");
        }

        public string GetDynamicFilesFolderPath()
        {
            return Path.Combine(GetBasePath(), "DynamicFiles");
        }

        public string GetScheduledReportsFolderPath()
        {
            return Path.Combine(GetBasePath(), "Reports");
        }

        public string GetTrakPcFolderPath()
        {
            return Path.Combine(GetBasePath(), "TrakPC");
        }

        public string GetTrakPcProgramFolderPath()
        {
            return Path.Combine(GetWebRootPath(), "TrakPC");
        }

        public string GetKBAttachmentFolderPath()
        {
            return Path.Combine(GetBasePath(), "KbAttachments");
        }

        public string GetBillingFolderPath()
        {
            return Path.Combine(GetBasePath(), "Billing");
        }

        public string GetLogsFolderPath()
        {
            return Path.Combine(GetBasePath(), "Obverel_Logs");
        }

        private string GetBasePath()
        {
            if (_featureFlags.IsFlagSet(DETACHED_FILES_PATH))
            {
                // DirectoryInfo turns a relative flag value into a full path against the process's
                // current directory, so the result does not depend on the content root.
                var directoryInfo = new DirectoryInfo(_featureFlags.GetFlagValue(DETACHED_FILES_PATH));

                return directoryInfo.FullName;
            }

            return GetWebRootPath();
        }

        private string GetWebRootPath()
        {
            var directoryInfo = new DirectoryInfo(_webHostEnvironment.ContentRootPath);
            // For example, content root C:\sites\app\bin\api gives C:\sites\app, and the
            // attachment folder then becomes C:\sites\app\Attachments.
            return directoryInfo.Parent.Parent.FullName;
        }
    }
}
