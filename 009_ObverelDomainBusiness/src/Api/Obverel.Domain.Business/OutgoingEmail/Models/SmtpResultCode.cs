/*
 * Result codes for an SMTP send, stored as short, where Success is 0 and the other values are
 * named after exceptions or failure kinds.
 */
namespace Obverel.Domain.Business.OutgoingEmail.Models
{
    // The maximum value for this enum must be representable in a signed byte, including the zero.
    public enum SmtpResultCode : short
    {
        /// <summary>
        /// Because Success is zero, a default-initialized SmtpResultCode reads as Success.
        /// </summary>
        Success                                 = 0,
        GeneralException                        = 1,
        ObjectDisposedException                 = 2,
        ServiceNotConnectedException            = 3,
        ServiceNotAuthenticatedException        = 4,
        InvalidOperationException               = 5,
        NotSupportedException                   = 6,
        OperationCanceled                       = 7,
        IOException                             = 8,
        SmtpCommandException                    = 9,
        InvalidMailAddressFormat                = 10,
        SocketException                         = 11,
        ArgumentOutOfRangeException             = 12,
        AuthenticationException                 = 13,
        ArgumentNullException                   = 14,
        /// <summary>
        /// The highest current value is 15, so new codes can still be added up to 127 within the
        /// signed-byte limit above.
        /// </summary>
        MicrosoftGraphApiServiceException       = 15,
    }
}
