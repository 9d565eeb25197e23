/*
 * One selectable option of a list definition, with its Iid and display text. Its display order is
 * a double that reads as 0 when omitted.
 */
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
    [SwaggerSchema(Required = ["Iid", "DisplayOrder", "DisplayText"])]
    public class UdfListOptionDTO
    {
        [SwaggerSchema("__IID", Nullable = false)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public double DisplayOrder { get; set; }

        [SwaggerSchema(Nullable = false)]
        public string DisplayText { get; set; }
    }
}
