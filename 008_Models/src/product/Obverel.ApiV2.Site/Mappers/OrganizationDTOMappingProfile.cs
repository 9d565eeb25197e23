/*
 * Helpers for the organization mapping profile that turn API-side organization input into domain
 * values. Patch paths are rewritten to domain property names, the three typed UDF groups are
 * merged into one list, and sort options are translated.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers;

public partial class OrganizationDTOMappingProfile : Profile
{
    private static string AdjustPatchPath(string path)
    {
        // Each replacement is a case-insensitive substring swap applied in order, so
        // "/udfs/textFields/0" becomes "/udf/0" and all three UDF groups share one prefix.
        // "/contactUserIid" does not match inside "/SecondaryContactUserIid", because there the
        // text is preceded by "Secondary" rather than a slash.
        return path
            .Replace("/postalCode", "/zip", StringComparison.OrdinalIgnoreCase)
            .Replace("/contactUserIid", "/ContactUserNumber", StringComparison.OrdinalIgnoreCase)
            .Replace("/SecondaryContactUserIid", "/SecondaryContactUserNumber", StringComparison.OrdinalIgnoreCase)
            .Replace("/TertiaryContactUserIid", "/TertiaryContactUserNumber", StringComparison.OrdinalIgnoreCase)
            .Replace("/addressLineOne", "/Address1", StringComparison.OrdinalIgnoreCase)
            .Replace("/addressLineTwo", "/Address2", StringComparison.OrdinalIgnoreCase)
            .Replace("/udfs/dateFields", "/udf", StringComparison.OrdinalIgnoreCase)
            .Replace("/udfs/textFields", "/udf", StringComparison.OrdinalIgnoreCase)
            .Replace("/udfs/listfields", "/udf", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Converts the UDF values from the API model to the domain model.
    /// </summary>
    private static IEnumerable<UserDefinedFieldValue> MapUserDefinedFieldValues(WritableOrganizationUdfValuesDTO src)
    {
        var udfValues = new List<UserDefinedFieldValue>();
        // The result holds dates first, then list fields, then text fields. Each date gets
        // midnight as its time, so 2024-03-05 becomes 2024-03-05 00:00:00.
        udfValues.AddRange(src.DateFields.Select(udf => new DateUserDefinedFieldValue {
            Id = udf.Iid,
            Value = udf.Value.ToDateTime(TimeOnly.MinValue)
        }));
        udfValues.AddRange(src.ListFields.Select(udf => new ListUserDefinedFieldValue {
            Id = udf.Iid,
            Value = udf.Value
        }));
        udfValues.AddRange(src.TextFields.Select(udf => new TextUserDefinedFieldValue {
            Id = udf.Iid,
            Value = udf.Value
        }));
        return udfValues;
    }

    /// <summary>
    /// Converts the organization sort options from the DTO to the domain model.
    /// </summary>
    private static OrganizationSortOptions MapOrganizationSortOptions(OrganizationSortOptionsDTO value)
    {
        // Any DTO value other than Name, including Iid and unlisted values, sorts by Id.
        return value switch
        {
            OrganizationSortOptionsDTO.Iid => OrganizationSortOptions.Id,
            OrganizationSortOptionsDTO.Name => OrganizationSortOptions.Name,
            _ => OrganizationSortOptions.Id,
        };
    }
}
