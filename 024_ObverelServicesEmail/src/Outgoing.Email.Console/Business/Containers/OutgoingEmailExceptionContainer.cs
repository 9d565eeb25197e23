using System;
using Obverel.Domain.Business.OutgoingEmail.Models;

namespace Obverel.Services.Email.Outgoing.Business.Containers
{
    /// <summary>
    /// Container object used to define SMTP result code messages which correspond to
    /// <see cref="Exception"/> thrown during mail processing
    /// </summary>
    public class OutgoingEmailExceptionContainer
    {
        /// <summary>
        /// One instance per exception type is built in ErrorDefinitions.SmtpErrorCodeMappings, and
        /// its values are fixed from then on.
        /// </summary>
        private readonly string _exceptionErrorMessage;
        private readonly SmtpResultCode _smtpOperationResultCode;

        /// <summary>
        /// Turns the details of one failure into its error text. Every mapping in ErrorDefinitions
        /// uses the same formatter.
        /// </summary>
        private readonly Func<ExceptionErrorCodeMappingParameterContainer, string>
            _exceptionErrorCodeMappingParameterFunction;

        public string ExceptionErrorMessage => _exceptionErrorMessage;

        public SmtpResultCode SmtpOperationResultCode => _smtpOperationResultCode;

        public Func<ExceptionErrorCodeMappingParameterContainer, string> ExceptionErrorCodeMappingParameterFunction =>
            _exceptionErrorCodeMappingParameterFunction;

        /// <summary>
        /// Initializes an instance of the <see cref="OutgoingEmailExceptionContainer"/> class.
        /// </summary>
        /// <param name="exceptionErrorMessage">
        /// The exception message to use
        /// </param>
        /// <param name="resultCode">
        /// The <see cref="SmtpResultCode"/>which corresponds to this exception
        /// </param>
        /// <param name="exceptionErrorCodeMappingParameterFunction">
        /// The function that has been designated to handle generation of a error message for this
        /// particular type of exception
        /// </param>
        public OutgoingEmailExceptionContainer(
            string exceptionErrorMessage, 
            SmtpResultCode resultCode,
            Func<ExceptionErrorCodeMappingParameterContainer, string> exceptionErrorCodeMappingParameterFunction)
        {
            _exceptionErrorMessage = exceptionErrorMessage;
            _smtpOperationResultCode = resultCode;
            _exceptionErrorCodeMappingParameterFunction = exceptionErrorCodeMappingParameterFunction;
        }
    }
}
