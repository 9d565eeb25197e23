/*
 * Holds a file name together with an open content stream, used to return an attachment's contents.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using System.IO;

namespace Obverel.Domain.Business.Attachments.Interfaces
{
    public class GetAttachmentStreamResponse
    {
        public Stream Content { get; set; }
        public string FileName { get; set; }
    }
}
