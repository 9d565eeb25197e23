using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Obverel.Domain.Models;

namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// Builds the result of one API endpoint from the business layer's data, information and paging.
/// The first error decides the status code; without errors the endpoint's success status code is used.
/// </summary>
/// <typeparam name="TOutputDTO">The type of the data returned.</typeparam>
public class ApiResponseBuilder<TOutputDTO>
{
    private readonly int _successStatusCode;
    private readonly string _traceId;
    private readonly List<Information> _information = [];
    private TOutputDTO _data;
    private PagingInformation _pagingInformation;

    public ApiResponseBuilder(int successStatusCode, string traceId)
    {
        _successStatusCode = successStatusCode;
        _traceId = traceId;
    }

    public ApiResponseBuilder<TOutputDTO> AddData(TOutputDTO data)
    {
        _data = data;
        return this;
    }

    public ApiResponseBuilder<TOutputDTO> AddInformation(IEnumerable<Information> information)
    {
        if (information != null)
        {
            _information.AddRange(information);
        }
        return this;
    }

    public ApiResponseBuilder<TOutputDTO> AddPaginationData(PagingInformation pagingInformation)
    {
        _pagingInformation = pagingInformation;
        return this;
    }

    /// <summary>Builds a response carrying the data.</summary>
    public IActionResult BuildResult() => Build(new ApiResponse<TOutputDTO> { Data = _data });

    /// <summary>Builds a response carrying the data and its paging.</summary>
    public IActionResult BuildPagedResult() =>
        Build(new PagedApiResponse<TOutputDTO> { Data = _data, Pagination = _pagingInformation });

    /// <summary>Builds a response without data: the trace id and the messages.</summary>
    public IActionResult BuildEmptyResult() => Build(new ApiResponse());

    private IActionResult Build(ApiResponse response)
    {
        var errorStatusCode = ErrorStatusCode();
        if (errorStatusCode is not null && response is ApiResponse<TOutputDTO> withData)
        {
            withData.Data = default;
        }
        response.TraceId = _traceId;
        response.Messages = _information.Select(i => new ApiResponseMessage
        {
            Type = i.GetType().Name,
            PropertyName = (i as ValidationError)?.PropertyName,
            Description = i.Description
        }).ToList();
        return new ObjectResult(response) { StatusCode = errorStatusCode ?? _successStatusCode };
    }

    private int? ErrorStatusCode() => _information.OfType<Error>().FirstOrDefault() switch
    {
        null => null,
        Unauthorized => StatusCodes.Status403Forbidden,
        NotFound => StatusCodes.Status404NotFound,
        Conflict => StatusCodes.Status409Conflict,
        Failure => StatusCodes.Status500InternalServerError,
        _ => StatusCodes.Status400BadRequest
    };
}
