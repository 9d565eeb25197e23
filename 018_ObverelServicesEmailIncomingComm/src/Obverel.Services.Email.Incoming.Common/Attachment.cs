/*
 * Holds one attachment's identity, optional queue item, name and size, all set once by the
 * constructor and never changed after.
 */
using System;
using Dapper.Contrib.Extensions;


namespace Obverel.Services.Email.Incoming.Common
{
    public class Attachment
    {
        /// <summary>
        /// Marks Id as the key column for Dapper.Contrib.
        /// </summary>
        [Key]
        public Guid Id { get;  }

        public Guid? IncomingMessageQueueId { get; }

        public string Name { get;  }

        public int FileSize { get;  }

        public Attachment(Guid id, Guid? incomingMessageQueueId, string name, int fileSize)
        {
            Id = id;
            IncomingMessageQueueId = incomingMessageQueueId;
            Name = name;
            FileSize = fileSize;
        }
    }
}
