/*
 * Presents a support request to clients. The requesting user appears as one referenced entity
 * instead of the separate id, key and name fields of the queried model.
 */
using Obverel.Domain.Models.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Obverel.Domain.Models.SupportUser;

public class ViewSupportRequest
{
    public int Id { get; set; }
    public ReferencedEntityStringId RequestingUser { get; set; }
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// Newtonsoft.Json writes RequestType as the enum member name rather than its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public PasswordlessLoginAction RequestType { get; set; }
    public int DurationInMinutes { get; set; }
}
