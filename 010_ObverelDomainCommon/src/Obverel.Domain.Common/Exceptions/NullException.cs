namespace Obverel.Domain.Common.Exceptions
{
    /// <summary>
    /// Thrown by <see cref="Utilities.Throw"/> when a required value is null.
    /// </summary>
    [Serializable]
    public class NullException : Exception
    {
        /// <summary>
        /// Carries only the message; no inner exception can be attached.
        /// </summary>
        public NullException(string message) : base(message) { }
    }
}
