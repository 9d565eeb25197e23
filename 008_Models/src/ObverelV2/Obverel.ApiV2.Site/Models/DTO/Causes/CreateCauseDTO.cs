using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Causes
{
    /// <summary>
    /// The scheme for a _Create_Model for LUT _CAUSE_.s.
    /// </summary>
    [SwaggerSchema(Description = "__Create_Model", Required = new string[] { "Name" })]
    public class CreateCauseDTO
    {
        #region Columns

        /// <summary>
        /// Gets or sets Name - The name of the cause or category, this should be unique across all causes.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets DisplayOrder - An integer used to change the order that the cause appears in; if left null, the cause is ordered alphabetically.
        /// </summary>
        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }
        #endregion Columns
    }
}
