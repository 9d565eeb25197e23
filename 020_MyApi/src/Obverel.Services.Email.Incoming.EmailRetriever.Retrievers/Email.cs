/*
 * Holds one retrieved message with get-only properties, filled once by the constructor, which
 * turns a null body into an empty string. CloneWith builds a new instance in which each field
 * comes either from its Optional argument or from the current value. The CC list and attachment
 * sequence are passed on as the same references, not copied.
 */
using System;
using System.Collections.Generic;
using Obverel.Domain.Common.Infrastructure;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    public class Email
    {
        public object Id { get;  }
        public string Subject { get;  }
        public string Body { get;  }
        public string FromAddress { get;  }
        public string FromName { get;  }
        public bool IsHtmlBody { get; }
        public IList<(string Address, string DisplayName)> CcAddresses { get;  }
        public IEnumerable<EmailAttachment> Attachments { get;  }
        public DateTimeOffset SentDate { get; }

        public Email(object id, string subject, string body, string fromAddress,
            string fromName, bool isHtmlBody, DateTimeOffset sentDate, IList<(string Address, string DisplayName)> ccAddresses,
            IEnumerable<EmailAttachment> attachments)
        {
            Id = id;
            Subject = subject;
            // A null body becomes an empty string here, so Body is never null after construction,
            // including instances made by CloneWith.
            Body = body ?? string.Empty;
            FromAddress = fromAddress;
            FromName = fromName;
            IsHtmlBody = isHtmlBody;
            CcAddresses = ccAddresses;
            Attachments = attachments;
            SentDate = sentDate;
        }

        public Email CloneWith(Optional<object> id = default(Optional<object>),
            Optional<string> subject = default(Optional<string>),  Optional<string> body = default(Optional<string>),
            Optional<string> fromAddress = default(Optional<string>), Optional<string> fromName = default(Optional<string>),
            Optional<bool> isHtmlBody = default(Optional<bool>),
            Optional<DateTimeOffset> sentDate = default(Optional<DateTimeOffset>),
            Optional<IList<(string Address, string DisplayName)>> ccAddresses = default(Optional<IList<(string Address, string DisplayName)>>),
            Optional<IEnumerable<EmailAttachment>> attachments = default(Optional<IEnumerable<EmailAttachment>>))
        {
            // Each field is taken from its Optional argument through Or, with the current property
            // as the fallback. The result passes through the constructor again, so the body null
            // rule applies to clones as well.
            return new Email(id.Or(Id), subject.Or(Subject), body.Or(Body), fromAddress.Or(FromAddress), fromName.Or(FromName),
                isHtmlBody.Or(IsHtmlBody), sentDate.Or(SentDate), ccAddresses.Or(CcAddresses), attachments.Or(Attachments));
        }
    }
}
