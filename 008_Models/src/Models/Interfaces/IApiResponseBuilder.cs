namespace Obverel.ApiV2.Site.Models.Interfaces
{
    /// <summary>
    /// Base interface for API response builder.
    /// </summary>
    public interface IApiResponseBuilder
    {
        /// <summary>
        /// For response builder for create API endpoints.
        /// </summary>
        /// <typeparam name="TOutputDTO">The type of output being created.</typeparam>
        /// <returns>The builder.</returns>
        ApiResponseBuilder<TOutputDTO> ForCreate<TOutputDTO>();

        /// <summary>
        /// For response builder for read API endpoints.
        /// </summary>
        /// <typeparam name="TOutputDTO">The type of output being returned.</typeparam>
        /// <returns>The builder.</returns>
        ApiResponseBuilder<TOutputDTO> ForRead<TOutputDTO>();

        /// <summary>
        /// For response builder for update API endpoints.
        /// </summary>
        /// <typeparam name="TOutputDTO">The updated type of output being updated.</typeparam>
        /// <returns>The builder.</returns>
        ApiResponseBuilder<TOutputDTO> ForUpdate<TOutputDTO>();

        /// <summary>
        /// For response builder for update API endpoints that return an empty response.
        /// </summary>
        /// <typeparam name="TOutputDTO">The updated type of output being updated.</typeparam>
        /// <returns>The builder.</returns>
        ApiResponseBuilder<TOutputDTO> ForUpdateEmptyResponse<TOutputDTO>();

        /// <summary>
        /// For response builder for delete API endpoints.
        /// </summary>
        /// <typeparam name="TOutputDTO">The type of output being returned.</typeparam>
        /// <returns>The builder.</returns>
        ApiResponseBuilder<TOutputDTO> ForDelete<TOutputDTO>();
    }
}
