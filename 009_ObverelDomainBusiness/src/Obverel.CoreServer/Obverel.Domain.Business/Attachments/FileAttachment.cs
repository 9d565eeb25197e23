/*
 * Groups a file's name, its size and a stream of its content.
 */
using System.IO;

namespace Obverel.Domain.Business.Attachments
{
    public class FileAttachment
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public Stream Content { get; set; }
    }
}
