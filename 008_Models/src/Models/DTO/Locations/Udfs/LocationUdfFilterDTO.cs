/*
 * Holds user-defined-field search criteria for locations; only text-field criteria exist, and the
 * list starts empty rather than null.
 */
using System.Collections.Generic;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;

[SwaggerSchema("__Udf_Search")]
public class LocationUdfFilterDTO
{
    public IEnumerable<UdfTextCriteriaDTO> TextFields { get; set; } = new List<UdfTextCriteriaDTO>();
}
