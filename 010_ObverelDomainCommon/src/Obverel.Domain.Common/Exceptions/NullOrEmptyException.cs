namespace Obverel.Domain.Common.Exceptions
{
    /// <summary>
    /// Thrown by <see cref="Utilities.Throw"/> when a required text is null or empty.
    /// </summary>
    [Serializable]
    public class NullOrEmptyException : Exception
    {
        /// <summary>
        /// Carries only the message; no inner exception can be attached.
        /// </summary>
        public NullOrEmptyException(string message) : base(message) { }
    }
}
