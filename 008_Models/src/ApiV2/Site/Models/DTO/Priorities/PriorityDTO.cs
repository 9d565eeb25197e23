/*
 * Read shape for a priority. It extends UpdatePriorityDTO, taking Name from it, and adds
 * identifiers plus created and modified audit data through IModifiedAudit and ICreatedAudit.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Priorities
{
    [SwaggerSchema(Description = "__Readonly_Model", Required = [nameof(Iid), nameof(Id), nameof(Name), nameof(DisplayOrder), nameof(Message), nameof(Color), nameof(CreatedByUserIid), nameof(CreatedDate), nameof(ModifiedByUserIid), nameof(ModifiedDate)])]
    public class PriorityDTO : UpdatePriorityDTO, IModifiedAudit, ICreatedAudit
    {


        [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
        public int Iid { get; set; }

        /// <summary>
        /// Id carries the required modifier, so any object initializer must set it, while Iid may
        /// be left at its default of 0.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public required int Id { get; set; }

        /// <summary>
        /// A double, so an order can fall between two existing values, for example 1.5 between 1
        /// and 2; null is allowed.
        /// </summary>
        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }

        [MaxLength(256)]
        [SwaggerSchema(Nullable = true)]
        public string? Message { get; set; }

        [MaxLength(50)]
        [SwaggerSchema("__color", Nullable = true)]
        public string? Color { get; set; }

        [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
        public int? CreatedByUserIid { get; set; }

        [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? CreatedDate { get; set; }

        [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int? ModifiedByUserIid { get; set; }

        [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? ModifiedDate { get; set; }

    }
}
