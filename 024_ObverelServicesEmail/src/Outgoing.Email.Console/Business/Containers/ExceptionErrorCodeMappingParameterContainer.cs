using System;

namespace Obverel.Services.Email.Outgoing.Business.Containers
{
    /// <summary>
    /// This container is used to encapsulate all information neeed
    /// to compose an exception message for exceptions that may
    /// occur when attempting to send messages
    /// </summary>
    public class ExceptionErrorCodeMappingParameterContainer
    {
        /// <summary>
        /// All four values are set only in the constructor and exposed only through getters, so an
        /// instance cannot change after creation.
        /// </summary>
        private readonly Exception _mailProcessingException;
        private readonly string _mailProcessingExceptionMessage;
        private readonly int _emailMessageID;
        private readonly Domain.Business.OutgoingEmail.Models.SmtpResultCode _mailProcessingResultCode;

        /// <summary>
        /// Returns the exception message that corresponds to the mail processing exception that occurred
        /// which is associated with this instance.
        /// </summary>
        public string MailProcessingExceptionMessage => _mailProcessingExceptionMessage;

        /// <summary>
        /// Returns the <see cref="Exception"/> stored in this instance
        /// </summary>
        public Exception MailProcessingException => _mailProcessingException;

        /// <summary>
        /// Returns the unique identifier associated with the outgoing email that was being processed when
        /// the exception in this container occurred
        /// </summary>
        public int EmailMessageID => _emailMessageID;

        /// <summary>
        /// Gets the result code that has been mapped to this exception container.
        /// </summary>
        public Domain.Business.OutgoingEmail.Models.SmtpResultCode MailProcessingResultCode => _mailProcessingResultCode;

        /// <summary>
        /// Initializes an instance of the <see cref="ExceptionErrorCodeMappingParameterContainer"/> class.
        /// </summary>
        /// <param name="mailProcessingException">
        /// The <see cref="Exception"/> thrown during mail processing
        /// </param>
        /// <param name="mailProcessingExceptionMessage">
        /// The exception mapping message of the exception that occurred.
        /// </param>
        /// <param name="emailMessageID">
        /// The unique identifier associated with the outgoing email that was
        /// being processed when the exception in this container occurred
        /// </param>
        /// <param name="mailProcessingResultCode">
        /// The <see cref="Domain.Business.OutgoingEmail.Models.SmtpResultCode"/> that has been determined for this exception
        /// </param>
        public ExceptionErrorCodeMappingParameterContainer(
            Exception mailProcessingException, 
            string mailProcessingExceptionMessage,
            int emailMessageID,
            Domain.Business.OutgoingEmail.Models.SmtpResultCode mailProcessingResultCode)
        {
            // No argument is null-checked here. The shared message formatter reads
            // MailProcessingException.Message, so a null exception fails only when the text is
            // built.
            _mailProcessingException = mailProcessingException;
            // This is kept apart from the exception's own Message, and the formatter writes out
            // both.
            _mailProcessingExceptionMessage = mailProcessingExceptionMessage;
            _emailMessageID = emailMessageID;
            _mailProcessingResultCode = mailProcessingResultCode;
        }
    }
}
