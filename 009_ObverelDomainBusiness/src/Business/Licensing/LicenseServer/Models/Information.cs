/*
 * Holds a property name, a description and a type; System.Text.Json writes the Type enum as its
 * name, not its number.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Models
{
    public class Information
    {
        public string Property { get; set; }
        public string Description { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public InformationType Type { get; set; }
    }
}
