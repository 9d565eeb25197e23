using System;
using Newtonsoft.Json;

namespace Obverel.Services.Email.Incoming.Common
{
    /// <summary>
    /// Carries the raw bytes. Only instances of this type are written to disk by SaveAttachments.
    /// </summary>
    public class DataAttachment : Attachment
    {
        [JsonIgnore] //Do not include the entire STREAM in the JSON that we emit to the log file!
        public byte[] Data { get; }

        public DataAttachment(Guid id, Guid? incomingMessageQueueId, string name, int fileSize, byte[] data) : base(id, incomingMessageQueueId, name, fileSize)
        {
            Data = data;
        }
    }
}
