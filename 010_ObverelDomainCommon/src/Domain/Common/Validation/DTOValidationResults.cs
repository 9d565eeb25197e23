using System.Linq;

using ApplicationResourceManager = Obverel.Resources.Globalization.ApplicationResourceManager;

using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.Domain.Common.Validation
{
    /// <summary>
    /// Provides the details of a set of validation-related tests which are performaced against an associated set of conditions.
    /// </summary>
    /// <remarks>
    /// The primary purpose of the test is to encapsulate information associated with a collection of individual
    /// validation test results.  The way this collection is used currently - it is simply designed to identify that
    /// zero or more validation errors have occurred.
    /// </remarks>
    public class DTOValidationResults
    {
        private IList<DTOValidationResult> _validationResults;
        public DTOValidationResults()
        {
            _validationResults = new List<DTOValidationResult>();
        }

        /// <summary>
        /// Valid only when no results were recorded; any result, whatever its severity, makes this
        /// invalid.
        /// </summary>
        public bool IsValid
        {
            get { return _validationResults.IsNullOrEmpty(); }
        }

        public IList<DTOValidationResult> ValidationResults
        {
            get { return _validationResults; }
            set { _validationResults = value; }
        }
        
        public static ModelValidationException GenerateDTOValidationException(string validationErrorMessage, DTOValidationResult.Categories exceptionCategory = DTOValidationResult.Categories.GeneralValidationFailure)
        {
            var modelValidationException = new ModelValidationException(validationErrorMessage) { Category = exceptionCategory };
            return modelValidationException;
        }

        /// <summary>
        /// Builds a new list, so a list obtained earlier from ValidationResults stops reflecting
        /// this instance. A null other throws.
        /// </summary>
        public void Concat(DTOValidationResults other)
        {
            _validationResults = _validationResults.Concat(other._validationResults).ToList();
        }

        /// <summary>
        /// Exact equality: a combined-flag category matches only the same combination, not one flag
        /// inside it.
        /// </summary>
        public bool ContainsErrorOfCategory(DTOValidationResult.Categories category)
        {
            return _validationResults.Any(vr => vr.Category == category);
        }

        public ModelValidationException GenerateDTOValidationException()
        {
            DTOValidationResult.Categories exceptionCategory = DTOValidationResult.Categories.GeneralValidationFailure;

            if (_validationResults.IsNullOrEmpty() == false)
            {
                // OrderByDescending is stable, so among equally severe results the first added
                // supplies the category.
                var mostSevereValidationResult = _validationResults.OrderByDescending(vr => vr.Severity).FirstOrDefault();

                if (mostSevereValidationResult != null)
                {
                    exceptionCategory = mostSevereValidationResult.Category;
                }
            }

            // The message joins every result message, one per line.
            var modelValidationException = new ModelValidationException(this.ToString()) { Category = exceptionCategory };
            return modelValidationException;
        }

        public override string ToString()
        {
            string validationErrorMessage = null;

            if (_validationResults.IsNullOrEmpty() == false)
            {
                validationErrorMessage = string.Join(Environment.NewLine, _validationResults.Select(vr => vr.Message));
            }

            // With no results, this falls back to the type name.
            return validationErrorMessage ?? base.ToString();
        }
    }
}
