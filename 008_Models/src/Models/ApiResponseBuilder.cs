/*
 * Hands each endpoint a typed response builder preset with the success code of its operation: 201
 * for create, and 200 for read, update and delete. Each builder also carries the trace identifier
 * of the current request.
 */
using Microsoft.AspNetCore.Http;
using Obverel.ApiV2.Site.Models.Interfaces;

namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// Creates the response builders of the API endpoints, each with its success status code and the request's trace id.
/// </summary>
public class ApiResponseBuilder : IApiResponseBuilder
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ApiResponseBuilder(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public ApiResponseBuilder<TOutputDTO> ForCreate<TOutputDTO>() => New<TOutputDTO>(StatusCodes.Status201Created);

    public ApiResponseBuilder<TOutputDTO> ForRead<TOutputDTO>() => New<TOutputDTO>(StatusCodes.Status200OK);

    public ApiResponseBuilder<TOutputDTO> ForUpdate<TOutputDTO>() => New<TOutputDTO>(StatusCodes.Status200OK);

    public ApiResponseBuilder<TOutputDTO> ForUpdateEmptyResponse<TOutputDTO>() => New<TOutputDTO>(StatusCodes.Status200OK);

    public ApiResponseBuilder<TOutputDTO> ForDelete<TOutputDTO>() => New<TOutputDTO>(StatusCodes.Status200OK);

    /// <summary>
    /// The trace id is read when the builder is made. If there is no current HttpContext, it is
    /// null.
    /// </summary>
    private ApiResponseBuilder<TOutputDTO> New<TOutputDTO>(int successStatusCode) =>
        new(successStatusCode, _httpContextAccessor.HttpContext?.TraceIdentifier);
}
