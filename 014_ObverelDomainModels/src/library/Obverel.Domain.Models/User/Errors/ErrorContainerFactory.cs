using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#nullable enable

namespace Obverel.Domain.Models.User.Errors
{
    /// <summary>
    /// One named entry point for each ErrorContainer constructor.
    /// </summary>
    public static class ErrorContainerFactory
    {
        /// <summary>
        /// Creates an ErrorContainer with no properties set.
        /// </summary>
        /// <returns>
        /// <see cref="ErrorContainer"/>
        /// </returns>
        public static ErrorContainer FromEmpty()
        {
            // On the result, Message, Source and StackTrace are null and ErrorTimestamp is
            // DateTime.MinValue.
            return new ErrorContainer();
        }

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
        /// <returns>
        /// <see cref="ErrorContainer"/>
        /// </returns>
        public static ErrorContainer FromExplicitSpecification(
              string message
            , [CallerMemberName] string? source = null
            , DateTime? errorTimestamp = null
            , string? stackTrace = null
            , IEnumerable<KeyValuePair<object, object>>? errorAdditionalData = null)
        {
            // CallerMemberName is resolved at the caller of this method. Because source is then
            // passed on explicitly, the constructor's own CallerMemberName does not replace it
            // with this method's name.
            return new ErrorContainer(message, source, errorTimestamp, stackTrace, errorAdditionalData);
        }

        /// <summary>
        /// Creates an <see cref="ErrorContainer"/> from the specified sourceException.
        /// </summary>
        /// <param name="sourceException">
        /// <see cref="Exception"/>
        /// </param>
        /// <returns>
        /// <see cref="ErrorContainer"/>
        /// </returns>
        public static ErrorContainer FromException(Exception sourceException)
        {
            // The timestamp is the time of this call, not when the exception was thrown.
            return new ErrorContainer(sourceException);
        }
    }
}
