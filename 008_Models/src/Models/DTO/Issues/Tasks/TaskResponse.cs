/*
 * JSON handling goes through EnumWithDescriptionJsonParser. Values run from 0 to 5, and only None
 * (empty) and NotApplicable (N/A) have Description text.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Obverel.Domain.Models;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks
{
    [JsonConverter(typeof(EnumWithDescriptionJsonParser<TaskResponse>))]
    public enum TaskResponse
    {
        [Description($"")]
        None,
        Yes,
        No,
        [Description($"N/A")]
        NotApplicable,
        Complete,
        Cancel
    }
}
