/*
 * Builds absolute folder paths for attachments, images, reports and other files by joining the web
 * root given to the constructor with a fixed relative folder. Nothing is cached or checked on
 * disk, so each call recomputes its path.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using System.IO;

namespace Obverel.Services.Email.Outgoing.Business.Interactors
{
    public class EmailAttachmentIOWrapper : IAttachmentIOWrapper
    {
        /// <summary>
        /// The constructor does not check this value; a null web root makes Path.Combine throw only
        /// when a folder method is called.
        /// </summary>
        private readonly string _webrootPath;

        public EmailAttachmentIOWrapper(string webrootPath)
        {
            _webrootPath = webrootPath;
        }

        public string GetEmbeddedImagesFolderPath()
        {
            return Path.Combine(_webrootPath, @"Graphics/User/");
        }

        public string GetEmbeddedEmailImagesFolderPath()
        {
            return Path.Combine(_webrootPath, @"Graphics/Email/");
        }

        public string GetAttachmentFolderPath()
        {
            // Each relative part ends in a slash, so the result already ends in a separator. With
            // a web root of C:\site on Windows this gives C:\site\Attachments/, and a file name
            // combined with it is appended after the slash.
            return Path.Combine(_webrootPath, @"Attachments/");
        }

        public string GetSurveyAttachmentFolderPath()
        {
            return Path.Combine(_webrootPath, @"Survey/Attachments/");
        }

        public string GetDynamicFilesFolderPath()
        {
            return Path.Combine(_webrootPath, @"DynamicFiles/");
        }

        public string GetScheduledReportsFolderPath()
        {
            return Path.Combine(_webrootPath, @"Reports/");
        }

        public string GetTrakPcFolderPath()
        {
            return Path.Combine(_webrootPath, @"TrakPC/");
        }

        public string GetTrakPcProgramFolderPath()
        {
            return Path.Combine(_webrootPath, @"TrakPC/");
        }

        public string GetKBAttachmentFolderPath()
        {
            return Path.Combine(_webrootPath, @"KbAttachments/");
        }

        public string GetBillingFolderPath()
        {
            return Path.Combine(_webrootPath, @"Billing/");
        }

        public string GetLogsFolderPath()
        {
            return Path.Combine(_webrootPath, @"Obverel_Logs/");
        }
    }
}
