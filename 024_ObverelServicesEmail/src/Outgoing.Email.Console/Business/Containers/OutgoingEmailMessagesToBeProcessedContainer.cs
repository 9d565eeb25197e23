using System.Collections.Generic;
using Obverel.Domain.Business.OutgoingEmail.Models;

namespace Obverel.Services.Email.Outgoing.Business.Containers
{
    /// <summary>
    /// This container encapsulates information regarding pending messages to be sent to the SMTP provider
    /// </summary>
    public class OutgoingEmailMessagesToBeProcessedContainer
    {
        /// <summary>
        /// The sequence is stored as given, without copying. If it is a deferred query, each
        /// enumeration of EmailMessages runs it again.
        /// </summary>
        private readonly IEnumerable<OutgoingEmailMessage> _emailMessages;

        /// <summary>
        /// Initializes an instance of the <see cref="OutgoingEmailMessagesToBeProcessedContainer"/> class.
        /// </summary>
        /// <param name="emailMessages">
        /// The <see cref="List{T}"/> containing the <see cref="OutgoingEmailMessage"/>
        /// instances to process
        /// </param>
        public OutgoingEmailMessagesToBeProcessedContainer(IEnumerable<OutgoingEmailMessage> emailMessages)
        {
            _emailMessages = emailMessages;
        }

        /// <summary>
        /// Returns the set of <see cref="OutgoingEmailMessage"/> instances to process in this container.
        /// </summary>
        public IEnumerable<OutgoingEmailMessage> EmailMessages => _emailMessages;
    }
}
