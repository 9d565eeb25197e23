/*
 * Organization user-defined-field search criteria, split into list, text and date fields. Each
 * list starts empty, so a request can omit any kind. The location filter supports text fields
 * only.
 */
using System.Collections.Generic;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;

[SwaggerSchema("__Udf_Search")]
public class OrganizationUdfFilterDTO
{
    public IEnumerable<UdfListCriteriaDTO> ListFields { get; set; } = new List<UdfListCriteriaDTO>();
    public IEnumerable<UdfTextCriteriaDTO> TextFields { get; set; } = new List<UdfTextCriteriaDTO>();
    public IEnumerable<UdfDateCriteriaDTO> DateFields { get; set; } = new List<UdfDateCriteriaDTO>();
}
