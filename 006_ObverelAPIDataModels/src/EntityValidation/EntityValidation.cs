/*
 * Returns, as a lazy sequence, the validation results collected in a local list for an entity, and
 * passes them through only when that list is non-empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Attributes;

namespace Obverel.API.Data.Models.EntityValidation {
    public class EntityValidation<TEntity> where TEntity : Entity {
        #region Static Methods

        /// <summary>
        /// Because this is an iterator, the body runs only when the caller enumerates the result,
        /// not at the call itself.
        /// </summary>
        public static IEnumerable<ValidationResult> ValidateEntity(TEntity entity) {
            var resultsFromCustomValidationOfEntity = new List<ValidationResult>();
            var hasEntityFailedCustomValidation = resultsFromCustomValidationOfEntity.Count > 0;

            if (hasEntityFailedCustomValidation) {
                foreach (var validationResult in resultsFromCustomValidationOfEntity) {
                    yield return validationResult;
                }
            }
        }

        #endregion
    }
}
