using System;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    /// <summary>
    /// A file attached to a retrieved email.
    /// </summary>
    public class EmailAttachment
    {
        /// <summary>
        /// Each instance gets a new Guid, so two attachments with identical name and data are still
        /// distinct.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}
