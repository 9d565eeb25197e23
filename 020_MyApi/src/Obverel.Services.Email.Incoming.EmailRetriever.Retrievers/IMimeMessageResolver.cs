/*
 * Converts a MimeKit message and its identifier into the retriever's email model.
 */
using MimeKit;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    public interface IMimeMessageResolver
    {
        Email ConvertToEmail(MimeMessage mimeMessage, object id, bool shouldIncludeToAddresses = false, string mailboxAddress = "", string returnAddress = "");
    }
}
