using System.Collections.Generic;

namespace Obverel.Services.Email.Common.Infrastructure
{
    /// <summary>
    /// Global constants.
    /// </summary>
    public class Globals
    {
        public enum TraceEventID
        {
            GeneralTraceEvent = 1,
            PollingTimerTraceEvent = 2,
            ServiceTraceEvent = 3,
            ProcessOutgoingEmailTraceEvent = 4,
            EmailConfigurationTraceEvent = 5,
            TracingInteractorTraceEvent = 6
        }

        public enum AttachmentType
        {
            None = 0,
            Issue = 1,
            KnowledgeBase = 2,
            ScheduledReport = 3,
            Survey = 4,
        }

        public static Dictionary<int, AttachmentType> AttachmentTypeMappings = new Dictionary<int, AttachmentType>
        {
            { (int)AttachmentType.None, AttachmentType.None },
            { (int)AttachmentType.Issue, AttachmentType.Issue },
            { (int)AttachmentType.KnowledgeBase, AttachmentType.KnowledgeBase },
            { (int)AttachmentType.ScheduledReport, AttachmentType.ScheduledReport },
            { (int)AttachmentType.Survey, AttachmentType.Survey },
        };
        public static string SmtpObjectDisposedExceptionMessage { get; } = "The SmtpClient has been disposed.";
        public static string SmtpServiceNotConnectedExceptionMessage { get; } = "The SmtpClient is not connected.";
        public static string SmtpServiceNotAuthenticatedExceptionMessage { get; } = "Authentication is required before sending a message.";
        public static string SmtpInvalidOperationExceptionMessage { get; } = "A sender has not been specified. -or - No recipients have been specified.";
        public static string SmtpNotSupportedExceptionMessage { get; } = "Internationalized formatting was requested but is not supported by the server.";
        public static string SmtpOperationCanceledExceptionMessage { get; } = "The operation has been canceled.";
        public static string SmtpIOExceptionMessage { get; } = "An I/O error occurred.";
        public static string SmtpCommandExceptionMessage { get; } = "The SMTP command failed.";
        public static string SmtpInvalidMailAddressFormatExceptionMessage { get; } = "The TO or FROM address is in an invalid format for sending.";
        public static string SmtpSocketExceptionMessage { get; } = "The mail host cannot be reached or is invalid.";
        public static string SmtpPortOutOfRangeExceptionMessage { get; } = "The specified port value is out of acceptable range.";
        public static string SmtpAuthenticationExceptionMessage { get; } = "Authentication failed when attempting to connect to the mailbox.";
        public static string SmtpArgumentNullExceptionMessage { get; } = "The mail host is null.";
        public static string OutgoingEmailErrorMessageStringFormat { get; } = "Error encountered while processing MessageID #{0}: {1} ({2})";

    }
}
