/*
 * JSON conversion uses EnumWithDescriptionJsonParser. None, at 0, carries an empty Description
 * attribute, and Cancel, at 1, has none.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Obverel.Domain.Models;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks
{
    [JsonConverter(typeof(EnumWithDescriptionJsonParser<CreateTaskResponse>))]
    public enum CreateTaskResponse
    {
        [Description($"")]
        None,

        Cancel
    }

}
