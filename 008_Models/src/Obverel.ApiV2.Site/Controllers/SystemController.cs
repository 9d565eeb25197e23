/*
 * Serves the application's feature settings at GET /System/Settings. The settings interactor
 * supplies the feature state, AutoMapper turns its data into a SettingsDTO, and the response
 * builder wraps it with the interactor's Information. Unlike the other controllers here, it builds
 * no user ids and passes no caller identity to the interactor.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.DTO.System;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business.Application;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers;

[SwaggerTag]
[ApiController]
[Route("[controller]")]
public class SystemController(
    ISettingsInteractor settingsInteractor,
    IMapper mapper,
    IApiResponseBuilder responseBuilder)
    : Controller
{
    /// <summary>
    /// The interactor and mapper fail fast with ArgumentNullException at construction, while the
    /// response builder is stored as given.
    /// </summary>
    private readonly ISettingsInteractor _settingsInteractor = settingsInteractor ?? throw new ArgumentNullException(nameof(settingsInteractor));
    private readonly IMapper _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
    private readonly IApiResponseBuilder _responseBuilder = responseBuilder;

    [SwaggerOperation(Summary = "Get application settings", OperationId = "GetSettings")]
    [SwaggerResponse(StatusCodes.Status200OK, "Successfully retrieved application settings.", typeof(SettingsResponse))]
    [SwaggerUnauthorized]
    [SwaggerUnauthenticated]
    [HttpGet("Settings")]
    public async Task<IActionResult> GetSystemSettings()
    {
        // The call takes no arguments, so every caller reaching this action gets the same feature
        // state from the interactor.
        var featureStateCollection = await _settingsInteractor.GetFeatureState();
        var mappedFeatures = _mapper.Map<SettingsDTO>(featureStateCollection.Data);
        return _responseBuilder
            .ForRead<SettingsDTO>()
            .AddData(mappedFeatures)
            .AddInformation(featureStateCollection.Information)
            .BuildResult();
    }
}
