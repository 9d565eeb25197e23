namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// An API response carrying data.
/// </summary>
/// <typeparam name="TData">The type of the data.</typeparam>
public class ApiResponse<TData> : ApiResponse
{
    /// <summary>Gets or sets the data.</summary>
    public TData Data { get; set; }
}
