namespace Obverel.Domain.Common.Exceptions
{
    /// <summary>
    /// Thrown by <see cref="Utilities.Throw"/> when a required text is null, empty or white space.
    /// </summary>
    [Serializable]
    public class NullEmptyOrWhiteSpaceException : Exception
    {
        /// <summary>
        /// Carries only the message; no inner exception can be attached.
        /// </summary>
        public NullEmptyOrWhiteSpaceException(string message) : base(message) { }
    }
}
