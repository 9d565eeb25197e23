using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Classes
{
    /// <summary>
    /// The scheme for a _Create_Model for each LUT _CLASS_.s.
    /// </summary>
    [SwaggerSchema(Description = "__Create_Model", Required = new string[] { "Name" })]
    public class CreateClassDTO
    {
        #region Columns

        /// <summary>
        /// Gets or sets Name - The name of the class or category, this should be unique across all classes.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets DisplayOrder - An integer used to change the order that the class appears in; if left null, the class is ordered alphabetically.
        /// </summary>
        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }

        #endregion Columns
    }
}
