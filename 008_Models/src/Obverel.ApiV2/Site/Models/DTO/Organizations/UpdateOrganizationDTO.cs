/*
 * Request shape for updating an organization: the shared base fields plus the three contact-user
 * IIDs and writable user-defined-field values, all of which OrganizationDTO returns as read-only.
 */
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    [SwaggerSchema("__Update_Model", Required = [nameof(Name)])]
    public class UpdateOrganizationDTO : BaseOrganizationDTO
    {

        /// <summary>
        /// The contact IIDs are writable here but marked ReadOnly in OrganizationDTO, and both the
        /// type and the schema allow null.
        /// </summary>
        [SwaggerSchema("IID of the user designated as this organization's contact user.", Nullable = true)]
        public int?     ContactUserIid                   { get; set; }

        [SwaggerSchema("IID of the user designated as this organization's secondary contact user.", Nullable = true)]
        public int?     SecondaryContactUserIid          { get; set; }

        [SwaggerSchema("IID of the user designated as this organization's tertiary contact user.", Nullable = true)]
        public int?     TertiaryContactUserIid           { get; set; }

        /// <summary>
        /// Defaults to empty arrays, as in CreateOrganizationDTO, so Udfs is non-null when a
        /// request omits it and the default instance is kept.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public WritableOrganizationUdfValuesDTO Udfs     { get; set; } = new() { ListFields = Array.Empty<ListUdfValueDTO>(), DateFields = Array.Empty<DateUdfValueDTO>(), TextFields = Array.Empty<TextUdfValueDTO>() };
    }
}
