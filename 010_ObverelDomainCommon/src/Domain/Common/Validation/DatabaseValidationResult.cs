namespace Obverel.Domain.Common.Validation
{
    /// <summary>
    /// Provides the information related to a validation result performed against specific instance properties
    /// which "match" up to an associated database column value.
    /// </summary>
    public class DatabaseValidationResult
    {
        /// <summary>
        /// Plain data holder; all three properties are strings and may be null.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
        public string ValidationResult { get; set; }
    }
}
