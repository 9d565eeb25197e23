using Swashbuckle.AspNetCore.Annotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.ConfigurationItems
{
    #region UpdateModel
    /// <summary>
    /// The scheme for a __Update_Model.
    /// </summary>
    [SwaggerSchema(Description = "__Update_Model", Required = new string[] { "Name" })]
    public class UpdateConfigurationItemDTO
    {
        #region Columns
        /// <summary>
        /// Gets or sets Name - The name of the configuration item.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Type - The type of the configuration item.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets Description - The description for the configuration item.
        /// </summary>
        [SwaggerSchema(Nullable = true)]
        [MaxLength(2000)]
        public string Description { get; set; }

        /// <summary>
        /// Use to update the entity, defaults to true.
        /// </summary>
        [SwaggerSchema(Description = "Defaults to `true`.", Nullable = true)]
        public bool IsActive { get; set; } = true;

        #endregion Columns
    }
    #endregion UpdateModel
}
