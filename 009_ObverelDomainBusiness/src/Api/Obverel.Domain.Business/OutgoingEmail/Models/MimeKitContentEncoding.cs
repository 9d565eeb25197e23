/*
 * Content-transfer encodings as an int enum, numbered from Default at 0 through UUEncode at 6.
 */
namespace Obverel.Domain.Business.OutgoingEmail.Models
{
    public enum MimeKitContentEncoding : int
    {
        Default,
        SevenBit,
        EightBit,
        Binary,
        Base64,
        QuotedPrintable,
        UUEncode
    }
}
