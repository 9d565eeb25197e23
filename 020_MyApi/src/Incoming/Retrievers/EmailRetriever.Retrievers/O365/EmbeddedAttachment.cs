/*
 * Holds the name and downloaded bytes of one item attachment.
 */
namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365
{
    public class EmbeddedAttachment
    {
        public byte[] Data { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
