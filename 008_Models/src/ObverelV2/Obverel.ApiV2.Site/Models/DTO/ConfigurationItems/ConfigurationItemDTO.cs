using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.ComponentModel.DataAnnotations;

#pragma warning disable 0618
using System.ComponentModel;
#pragma warning restore 0618

namespace Obverel.ApiV2.Site.Models.DTO.ConfigurationItems
{
    /// <summary>
    /// The scheme for a __ConfigurationItem.
    /// </summary>
    [SwaggerSchema(
        Description = "__Readonly_Model",
        Required = new string[] { "Iid", "Id", "Name", "Type", "Description", "IsActive", "ModifiedByUserIid", "ModifiedDate" })]
    public class ConfigurationItemDTO
    {
        #region Auto Generated Fields DO NOT edit.
        #region Audit Fields

        /// <summary>
        /// ModifiedBy
        /// </summary>
        [SwaggerSchema(Description = "__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int? ModifiedByUserIid { get; set; }

        /// <summary>
        /// ModifiedDate
        /// </summary>
        [SwaggerSchema(Description = "__modifiedDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? ModifiedDate { get; set; }
        #endregion Audit Fields

        #endregion Auto Generated Fields DO NOT edit.
        #region Columns

        /// <summary>
        /// Use to update the entity, defaults to true.
        /// </summary>
        [SwaggerSchema(Description = "Defaults to `true`.", Nullable = false)]
        public bool IsActive { get; set; } = true;
        #endregion Columns
        #region Auto Generated Fields DO NOT edit.
        #region Primary Key


        /// <summary>
        /// Iid
        /// </summary>
        [SwaggerSchema(Description = "__IID", ReadOnly = true, Nullable = false)]
        public int Iid { get; set; }
        #endregion Primary Key

        /// <summary>
        /// Gets or sets Id - Current usage unknown
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public int Id { get; set; }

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
        [SwaggerSchema(Nullable = false)]
        [MaxLength(2000)]
        public string Description { get; set; }


        #endregion Columns
        #endregion Auto Generated Fields DO NOT edit.
    }
}
