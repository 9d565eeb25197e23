/*
 * Adds a read-only legacy subject to the incoming message queue-and-status type and passes the
 * other constructor values to the base constructor.
 */
using System;

namespace Obverel.Domain.Models
{
    public class IncomingMessageQueueAndStatusQueried : IncomingMessageQueueAndStatus
    {
        public string SubjectLegacy { get; }


        /// <summary>
        /// subjectLegacy sits between timeAdded and subject but is the only argument this type
        /// stores; callers must keep this argument order.
        /// </summary>
        public IncomingMessageQueueAndStatusQueried(
            Guid id,
            int? statusCount,
            DateTime timeAdded,
            string subjectLegacy,
            string subject,
            string receivedFrom,
            string accountId,
            DateTime? timeProcessed,
            int status,
            string statusMessage,
            int? issueNumber,
            int? attachmentCount)
            : base(id, statusCount, timeAdded, subject, receivedFrom, accountId, timeProcessed, status, statusMessage, issueNumber, attachmentCount) =>
            SubjectLegacy = subjectLegacy;
    }
}
