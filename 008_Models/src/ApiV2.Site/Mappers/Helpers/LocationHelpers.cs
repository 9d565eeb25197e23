/*
 * Turns location user-defined-field DTOs into domain objects: text-field filter criteria become
 * UdfFilter entries, and read-only text values become TextUserDefinedFieldValue items. The filter
 * criteria are converted by AutoMapper through the mapper the caller passes in.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers.Helpers;

public class LocationHelper
{
    public static IEnumerable<ILocationUdfFilter> MapUdfFilters(
        LocationUdfFilterDTO? src,
        IMapperBase mapper
    )
    {
        // A null source gives an empty list, so callers can enumerate the result without a null
        // check.
        if (src == null)
        {
            return new List<ILocationUdfFilter>();
        }

        var listToReturn = new List<ILocationUdfFilter>();

        // Only TextFields are read. Select is lazy, so the mapper is actually called when AddRange
        // enumerates the sequence.
        var textFilters = src.TextFields.Select(udfFilter =>
        {
            return MapSingleFilter(mapper, udfFilter);
        });

        listToReturn.AddRange(textFilters);

        return listToReturn;
    }

    private static UdfFilter<List<string>, StringMatchType> MapSingleFilter(
        IMapperBase mapper,
        Models.DTO.FieldFilters.UserDefinedFields.UdfTextCriteriaDTO udfFilter
    )
    {
        // This needs an AutoMapper map from the criteria DTO to StringFilter to be configured in
        // the passed mapper.
        var filter = mapper.Map<StringFilter>(udfFilter.Criteria);

        return new UdfFilter<List<string>, StringMatchType>
        {
            Id = udfFilter.Iid,
            Filter = filter
        };
    }

    public static IEnumerable<UserDefinedFieldValue>? MapUdfs(
        ReadonlyLocationUdfValuesDTO? udf
    )
    {
        // A missing DTO or missing TextFields gives an empty list. Otherwise the result is a lazy
        // sequence that builds new value objects each time it is enumerated.
        if (udf?.TextFields is null)
        {
            return new List<UserDefinedFieldValue>();
        }

        return udf?.TextFields?.Select(c => new TextUserDefinedFieldValue()
        {
            Id = c.Iid,
            Value = c.Value
        });
    }
}
