/*
 * Location user-defined-field values: the base class holds the text-field values, starting empty.
 * The read-only subclass, which LocationDTO uses, only adds schema metadata that requires
 * TextFields.
 */
using System.Collections.Generic;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;

[SwaggerSchema("__Udf_Value", Required = new [] { nameof(TextFields) })]
public class ReadonlyLocationUdfValuesDTO : LocationUdfValuesDTO
{
}

public class LocationUdfValuesDTO
{
    [SwaggerSchema(Nullable = false)]
    public IEnumerable<TextUdfValueDTO> TextFields { get; set; } = new List<TextUdfValueDTO>();
}
