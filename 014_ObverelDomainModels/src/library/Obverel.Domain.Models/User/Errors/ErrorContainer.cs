using Obverel.Domain.Models.User.Errors.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

#nullable enable

namespace Obverel.Domain.Models.User.Errors
{
    /// <summary>
    /// Every field is set once in a constructor and exposed read-only, so a container does not
    /// change after creation.
    /// </summary>
    public class ErrorContainer : IErrorContainer
    {
        /// <summary>
        /// Placeholders: 0 message, 1 converted timestamp, 2 time zone label, 3 source, 4 stack
        /// trace.
        /// </summary>
        private const string _errorContainerInstanceStateSummaryTemplate = 
              "Message:  {0} "
            + "| ErrorTimestamp:  {1} {2} "
            + "| Source:  {3} "
            + "| StackTrace:  {4}";

        private readonly string _message;
        private readonly string? _source;
        private readonly DateTime _errorTimestamp;
        private readonly string? _stackTrace;
        private readonly IEnumerable<KeyValuePair<object, object>>? _errorAdditionalData;

        public string Message => _message;

        public string? Source => _source;

        public DateTime ErrorTimestamp => _errorTimestamp;

        public string? StackTrace => _stackTrace;

        public IEnumerable<KeyValuePair<object, object>>? ErrorAdditionalData => _errorAdditionalData;

        /// <summary>
        /// Creates an ErrorContainer with no properties set.
        /// </summary>
        public ErrorContainer() { }
        
        /// <summary>
        /// Creates an ErrorContainer from explicitly specified values.
        /// </summary>
        /// <param name="message">
        /// (Required) A descriptive message for the error.
        /// </param>
        /// <param name="source">
        /// (Optional) The logical source of the error.
        /// (Leave null to use CallerMemberName.)
        /// </param>
        /// <param name="errorTimestamp">
        /// (Optional) The date and time when the error occurred.
        /// (Leave null to default to DateTime.UtcNow.) 
        /// </param>
        /// <param name="stackTrace">
        /// (Optional) A string representation of the stack trace.
        /// </param>
        /// <param name="errorAdditionalData">
        /// (Optional) Any additional data about the error.
        /// </param>
        public ErrorContainer(
              string message
            , [CallerMemberName] string? source = null
            , DateTime? errorTimestamp = null
            , string? stackTrace = null
            , IEnumerable<KeyValuePair<object, object>>? errorAdditionalData = null)
        {
            // Only this constructor checks the message. The parameterless one leaves Message null.
            if (string.IsNullOrEmpty(message))
                throw new ArgumentException("Error container message must be specified.");

            _message = message;
            // CallerMemberName fills source with the calling member's name only when the argument
            // is omitted. An explicit null stays null.
            _source = source;
            _errorTimestamp = errorTimestamp ?? DateTime.UtcNow;
            _stackTrace = stackTrace;
            _errorAdditionalData = errorAdditionalData;
        }

        public ErrorContainer(Exception exception)
        {
            _message = exception.Message;
            _source = exception.Source;
        
            // An exception carries no time of its own, so the container's creation time is used as
            // the error time.
            _errorTimestamp = DateTime.UtcNow;
        
            _stackTrace = exception.StackTrace;
            // Cast and Select are deferred, so entries added to the exception's Data after this
            // point still appear when ErrorAdditionalData is enumerated.
            _errorAdditionalData = exception.Data
                .Cast<DictionaryEntry>()
                .Select(entry => new KeyValuePair<object, object>(entry.Key, entry.Value!));
        }

        public override string ToString()
        {
            // Shows the timestamp in the machine's local zone, labelled with that zone's display
            // name.
            return string.Format(
                _errorContainerInstanceStateSummaryTemplate
                , Message ?? string.Empty
                , TimeZoneInfo.ConvertTime(ErrorTimestamp, TimeZoneInfo.Local)
                , TimeZoneInfo.Local.DisplayName
                , Source ?? string.Empty
                , StackTrace ?? string.Empty);
        }

        public string ToString(string configuredTimeZone)
        {
            // An unknown id throws TimeZoneNotFoundException. The output shows the id as given,
            // not a display name.
            var timeZone = TimeZoneInfo.FindSystemTimeZoneById(configuredTimeZone);

            return string.Format(
                _errorContainerInstanceStateSummaryTemplate
                , Message ?? string.Empty
                , TimeZoneInfo.ConvertTime(ErrorTimestamp, timeZone)
                , configuredTimeZone
                , Source ?? string.Empty
                , StackTrace ?? string.Empty);
        }
    }
}
