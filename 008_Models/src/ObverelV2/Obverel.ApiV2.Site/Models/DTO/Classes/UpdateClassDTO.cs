using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Classes
{
    /// <summary>
    /// Model for updating a class entity.
    /// </summary>
    [SwaggerSchema(Description = "__Update_Model", Required = new string[] { "Name" })]
    public class UpdateClassDTO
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

        /// <summary>
        /// Use to update the entity, defaults to true.
        /// </summary>
        [SwaggerSchema(Description = "Defaults to `true`.", Nullable = true)]
        public bool? IsActive { get; set; } = true;
        #endregion Columns
    }
}
