/*
 * Maps each handled exception type to an OutgoingEmailExceptionContainer that pairs a fixed
 * message from Globals with an SmtpResultCode, so a send failure can be turned into a stored
 * result code and a readable error text. The map is built once when the class is first used and
 * wrapped in a ReadOnlyDictionary, so holders of the interface cannot add or replace entries. A
 * repeated key in the initializer would make the collection initializer throw during type
 * initialization. Keys are exact Type objects, so a plain key lookup does not find a derived
 * exception (for example TaskCanceledException under the OperationCanceledException entry) unless
 * the lookup walks base types. Every entry shares the same message-building function.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Sockets;
using Obverel.Services.Email.Common.Infrastructure;
using Obverel.Services.Email.Outgoing.Business.Containers;
using Obverel.Services.Email.Outgoing.Business.Exceptions;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using Obverel.Domain.Business.OutgoingEmail.Models;

namespace Obverel.Services.Email.Outgoing.Business.Infrastructure
{
    /// <summary>
    /// This class contains static definitions for error messages that may arise when
    /// attempting to create and send a message
    /// </summary>
    class ErrorDefinitions
    {
        /// <summary>
        /// This method generates an exception message from the passed
        /// <see cref="ExceptionErrorCodeMappingParameterContainer"/> instance paraeters
        /// </summary>
        /// <param name="exceptionErrorCodeMappingParameterContainer">
        /// The <see cref="ExceptionErrorCodeMappingParameterContainer"/> containing the parameters
        /// for the <see cref="OutgoingEmailExceptionContainer"/> in order to generate the
        /// exception message for the exception thrown
        /// </param>
        private static string GenerateExceptionMessageForMailProcessingException(ExceptionErrorCodeMappingParameterContainer exceptionErrorCodeMappingParameterContainer)
        {
            // Fills the shared format string with three arguments in this order: index 0 is the
            // email message ID, index 1 is the caught exception's own Message, and index 2 is the
            // mapping message held in the container. For example, message ID 42, exception text
            // "Connection refused" and a mapping message M give "42", "Connection refused" and M
            // in slots 0, 1 and 2, wherever the format string places them. A format string that
            // uses an index above 2 throws FormatException. A container whose
            // MailProcessingException is null throws NullReferenceException when Message is read.
            return string.Format(
                Globals.OutgoingEmailErrorMessageStringFormat,
                exceptionErrorCodeMappingParameterContainer.EmailMessageID,
                exceptionErrorCodeMappingParameterContainer.MailProcessingException.Message,
                exceptionErrorCodeMappingParameterContainer.MailProcessingExceptionMessage);
        }

        /// <summary>
        /// This <see cref="IReadOnlyDictionary{TKey, TValue}"/> is used to define mappings between <see cref="Type"/>
        /// entries of mail processing exceptions that may occur, and the <see cref="OutgoingEmailExceptionContainer"/>
        /// entries which represent the Smtp ReturnCode which will be returned for the particular exceptions
        /// </summary>
        public static readonly IReadOnlyDictionary<Type, OutgoingEmailExceptionContainer> SmtpErrorCodeMappings =
            new ReadOnlyDictionary<Type, OutgoingEmailExceptionContainer>(
                new Dictionary<Type, OutgoingEmailExceptionContainer>
                {
                    { typeof(ObjectDisposedException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpObjectDisposedExceptionMessage,
                        SmtpResultCode.ObjectDisposedException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(ServiceNotConnectedException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpServiceNotConnectedExceptionMessage,
                        SmtpResultCode.ServiceNotConnectedException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(ServiceNotAuthenticatedException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpServiceNotAuthenticatedExceptionMessage,
                        SmtpResultCode.ServiceNotAuthenticatedException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(InvalidOperationException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpInvalidOperationExceptionMessage,
                        SmtpResultCode.InvalidOperationException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(NotSupportedException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpNotSupportedExceptionMessage,
                        SmtpResultCode.NotSupportedException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(OperationCanceledException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpOperationCanceledExceptionMessage,
                        SmtpResultCode.OperationCanceled,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(IOException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpIOExceptionMessage,
                        SmtpResultCode.IOException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(SmtpCommandException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpCommandExceptionMessage,
                        SmtpResultCode.SmtpCommandException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(InvalidMailAddressFormatException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpInvalidMailAddressFormatExceptionMessage,
                        SmtpResultCode.InvalidMailAddressFormat,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(SocketException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpSocketExceptionMessage,
                        SmtpResultCode.SocketException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(ArgumentOutOfRangeException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpPortOutOfRangeExceptionMessage,
                        SmtpResultCode.ArgumentOutOfRangeException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(AuthenticationException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpAuthenticationExceptionMessage,
                        SmtpResultCode.AuthenticationException,
                        GenerateExceptionMessageForMailProcessingException) },
                    { typeof(ArgumentNullException), new OutgoingEmailExceptionContainer(
                        Globals.SmtpArgumentNullExceptionMessage,
                        SmtpResultCode.ArgumentNullException,
                        GenerateExceptionMessageForMailProcessingException) },
                });
    }
}
