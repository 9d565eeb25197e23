/*
 * Records the outcome of sending one outgoing message: its ID, an optional SMTP result code and
 * two optional error texts. The constructor sets every value, and the properties only read them
 * back, so an instance never changes after it is built.
 */
namespace Obverel.Domain.Business.OutgoingEmail.Models
{
    public class SentOutgoingEmailResultCodeContainer
    {
        private readonly int _messageID;
        private readonly SmtpResultCode? _smtpOperationResultCode;
        private readonly string _errorMessage;
        private readonly string _simplifiedErrorMessage;

        /// <summary>
        /// Only messageID is required. For example, passing just 5 gives MessageID 5, with the
        /// result code and both messages left null.
        /// </summary>
        public SentOutgoingEmailResultCodeContainer(int messageID, SmtpResultCode? smtpOperationResultCode = null, string errorMessage = null, string simplifiedErrorMessage = null)
        {
            _messageID = messageID;
            _smtpOperationResultCode = smtpOperationResultCode;
            _errorMessage = errorMessage;
            _simplifiedErrorMessage = simplifiedErrorMessage;
        }

        public int MessageID
        {
            get
            {
                return _messageID;
            }
        }

        public SmtpResultCode? SmtpOperationResultCode
        {
            get
            {
                return _smtpOperationResultCode;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
        }

        public string SimplifiedErrorMessage
        {
            get
            {
                return _simplifiedErrorMessage;
            }
        }
    }
}
