/*
 * Holds an issue attachment's content stream and file name, with its size and a flag asking the
 * caller to redirect to login and retry.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using System.IO;

namespace Obverel.Domain.Business.Attachments.Interfaces
{
    public class GetIssueAttachmentStreamResponse
    {
        public Stream Content { get; set; }
        public string FileName { get; set; }
        public bool ShouldRedirectToLoginToRetry { get; set; }
        public long FileSize { get; set; }
    }
}
