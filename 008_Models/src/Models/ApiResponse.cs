using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// An API response without data: the trace id and the messages of the request.
/// </summary>
public class ApiResponse : ApiResponseTraceId
{
    /// <summary>Gets or sets the messages reported while handling the request.</summary>
    public List<ApiResponseMessage> Messages { get; set; } = [];
}
