namespace Obverel.Domain.Common.Validation
{
    /// <summary>
    /// Provides the exception type which is associated with a common set of exception handling configuration and services.
    /// </summary>
    /// <remarks>
    /// With regards to data which is intended to be siloed into the Obverel application, the underlying Domain model
    /// enforces centralized validation.  For a default runtime setup, these validation-based exceptions will be caught and
    /// handled (i.e., logged) by policy handlers assigned to this exception type (and might have a HandlingInstruction value
    /// which indicates that no further exception handling is desired).
    /// </remarks>
    [Serializable]
    public class ModelValidationException : Exception
    {
        /// <summary>
        /// Only the message constructor exists. Category stays None, which is zero, unless set
        /// after construction.
        /// </summary>
        public ModelValidationException(string message) : base(message) { }

        public DTOValidationResult.Categories Category { get; set; }
    }
}
