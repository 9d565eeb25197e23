/*
 * Request shape for creating an organization: the shared base fields plus writable
 * user-defined-field values.
 */
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;


namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    [SwaggerSchema("__Create_Model", Required = [nameof(Name)])]
    public class CreateOrganizationDTO : BaseOrganizationDTO
    {
        /// <summary>
        /// Starts with empty list, date and text arrays, so Udfs is non-null when a request leaves
        /// it out and the default instance is kept.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public WritableOrganizationUdfValuesDTO Udfs                { get; set; } = new() { ListFields = Array.Empty<ListUdfValueDTO>(), DateFields = Array.Empty<DateUdfValueDTO>(), TextFields = Array.Empty<TextUdfValueDTO>() };
    }
}
