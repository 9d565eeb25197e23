using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System;

#pragma warning disable 0618
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
#pragma warning restore 0618


namespace Obverel.ApiV2.Site.Models.DTO.Causes
{
    /// <summary>
    /// The scheme for a __Cause.
    /// </summary>
    [SwaggerSchema(
        Description = "__Readonly_Model",
        Required = new string[] { "Iid", "Id", "Name", "DisplayOrder", "CreatedByUserIid", "CreatedDate", "ModifiedByUserIid", "ModifiedDate" })]
    public class CauseDTO : IModifiedAudit, ICreatedAudit
    {
        #region Auto Generated Fields
        #region Audit Fields

        /// <summary>
        /// CreatedBy
        /// </summary>
        [SwaggerSchema(Description = "__createdByUserIid", ReadOnly = true, Nullable = true)]
        public int? CreatedByUserIid { get; set; }

        /// <summary>
        /// CreatedDate
        /// </summary>
        [SwaggerSchema(Description = "__createdDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? CreatedDate { get; set; }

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
        [SwaggerSchema(Nullable = false, ReadOnly = true)]
        public int Id { get; set; }

        #region Columns
        /// <summary>
        /// Gets or sets Name - The name of the cause or category, this should be unique across all causes.
        /// </summary>
        [SwaggerSchema(Nullable = false, ReadOnly = true)]
        [MaxLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets DisplayOrder - An integer used to change the order that the cause appears in; if left null, the cause is ordered alphabetically.
        /// </summary>
        [SwaggerSchema(Nullable = true, ReadOnly = true)]
        public double? DisplayOrder { get; set; }
        #endregion Columns
        #endregion Auto Generated Fields
    }
}
