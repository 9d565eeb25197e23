/*
 * Definition that carries selectable options in addition to the base Iid and Name. The options
 * start as an empty list rather than null.
 */
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
    [SwaggerSchema(Required = ["Options", "Iid", "Name"])]
    public class ListUdfDefinitionDTO : UserDefinedFields.Definitions.UdfDefinitionDTO
    {
        [SwaggerSchema(Nullable = false)]
        public List<UdfListOptionDTO> Options { get; set; } = [];
    }
}
