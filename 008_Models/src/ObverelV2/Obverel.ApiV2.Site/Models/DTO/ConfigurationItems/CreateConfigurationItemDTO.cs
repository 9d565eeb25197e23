using Swashbuckle.AspNetCore.Annotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.ConfigurationItems
{
    #region CreateModel
    /// <summary>
    /// The scheme for a _Create_Model for each LUT _CONFIGURATION_ITEM_.s.
    /// </summary>
    [SwaggerSchema(Description = "__Create_Model", Required = new string[] { "Name", "Type" })]
    public class CreateConfigurationItemDTO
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

        #endregion Columns
    }
    #endregion CreateModel
}
