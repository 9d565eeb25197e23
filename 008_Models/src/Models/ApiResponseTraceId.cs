namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// The smallest API response: the trace id of the request that produced it.
/// </summary>
public class ApiResponseTraceId
{
    /// <summary>Gets or sets the trace id of the request.</summary>
    public string TraceId { get; set; }
}
