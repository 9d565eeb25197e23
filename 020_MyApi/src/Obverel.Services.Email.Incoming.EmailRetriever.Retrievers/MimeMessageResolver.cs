/*
 * Maps a parsed MimeMessage to an Email. It picks the first From mailbox, prefers the HTML body
 * over plain text, and builds a CC list that can also include To recipients. The mailbox's own
 * address and the return address are removed from that list. Attachments come from the injected
 * attachment resolver.
 */
using System;
using System.Linq;
using MimeKit;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    public class MimeMessageResolver : IMimeMessageResolver
    {
        private readonly IMimeMessageAttachmentResolver _mimeMessageAttachmentResolver;

        public MimeMessageResolver(IMimeMessageAttachmentResolver mimeMessageAttachmentResolver)
        {
            _mimeMessageAttachmentResolver = mimeMessageAttachmentResolver ?? throw new ArgumentNullException(nameof(mimeMessageAttachmentResolver));
        }

        public Email ConvertToEmail(MimeMessage mimeMessage, object id, bool shouldIncludeToAddresses = false, string mailboxAddress = "", string returnAddress="")
        {
            // With no From mailbox, an empty MailboxAddress is used, so the sender's address and
            // name become empty strings.
            var fromAddress = GetFirstAddress(mimeMessage.From);
            // The default empty strings only exclude recipients whose address is itself empty.
            var exceptAddresses = new[] {mailboxAddress, returnAddress};
            var ccAddresses = GetAddresses(mimeMessage.Cc?.Mailboxes, exceptAddresses);
            var toAddresses = shouldIncludeToAddresses ? GetAddresses(mimeMessage.To?.Mailboxes, exceptAddresses) : Enumerable.Empty<(string Address, string DisplayName)>();

            return new Email(
                id,
                mimeMessage.Subject,
                mimeMessage.HtmlBody ?? mimeMessage.TextBody,
                fromAddress.Address,
                fromAddress.Name,
                mimeMessage.HtmlBody != null,
                mimeMessage.Date,
                ccAddresses.Union(toAddresses).ToList(),
                _mimeMessageAttachmentResolver.GetAttachments(mimeMessage)
            );
        }

        private static MailboxAddress GetFirstAddress(InternetAddressList addresses)
            => addresses?.Mailboxes?.FirstOrDefault() ?? new MailboxAddress(string.Empty, string.Empty);

        private static System.Collections.Generic.IEnumerable<(string Address, string DisplayName)> GetAddresses(System.Collections.Generic.IEnumerable<MailboxAddress> addresses, params string[] exceptAddresses)
            => addresses?.Select(cc => (cc.Address, cc.Name)).Where(a => !exceptAddresses.Contains(a.Address, StringComparer.InvariantCultureIgnoreCase));
    }
}
