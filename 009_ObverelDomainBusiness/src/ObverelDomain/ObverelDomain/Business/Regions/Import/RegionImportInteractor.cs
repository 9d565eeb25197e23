/*
 * Imports regions from an uploaded file, validates such a file without saving it, and produces a
 * blank import template. Every entry point first reads the cached feature state and returns
 * Conflict when regions are disabled, then checks the ImportRegions claim. Import and
 * ValidateImport both parse the file into CreateRegion rows through the entity import interactor,
 * wrap them in ImportRegions and run the injected validator. Only Import writes rows to the
 * repository, and only when validation leaves the response successful. In those two methods an
 * exception is logged and becomes a Failure message instead of propagating.
 */
using FluentValidation;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Regions.Import.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Regions.Import.Interface;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Models.Region;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Regions.Import;

public class RegionImportInteractor : IRegionImportInteractor
{
  private readonly IRegionImportRepository _regionImportRepository;
  private readonly IEntityImportInteractor _entityImportInteractor;
  private readonly IClaimsAuthorizer _claimsAuthorizer;
  private readonly ICachedParametersRepository _cachedParametersRepository;
  private readonly IValidator<ImportRegions> _importRegionsValidator;
  private readonly ILogger<RegionImportInteractor> _logger;

  public RegionImportInteractor(IRegionImportRepository regionImportRepository, IEntityImportInteractor entityImportInteractor, IClaimsAuthorizer claimsAuthorizer, ICachedParametersRepository cachedParametersRepository, IValidator<ImportRegions> importRegionsValidator, ILogger<RegionImportInteractor> logger)
  {
    _regionImportRepository = regionImportRepository;
    _entityImportInteractor = entityImportInteractor;
    _claimsAuthorizer = claimsAuthorizer;
    _cachedParametersRepository = cachedParametersRepository;
    _importRegionsValidator = importRegionsValidator;
    _logger = logger;
  }

  /// <summary>
  /// The feature check runs before the claim check, so a user without the claim still gets Conflict
  /// while regions are disabled.
  /// </summary>
  public async Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser)
  {
    ServiceLayerResponse response = new();

    try
    {
      var state = await _cachedParametersRepository.GetApplicationFeatureState();
      if (!state.IsRegionsEnabled)
      {
        return response.AddInfo<Conflict>("Regions are disabled");
      }

      var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportRegions, initiatingUser);
      if (!authorized)
      {
        return response.AddInfo<Unauthorized>("User is not authorized to import Regions");
      }

      // A parse failure returns the importer's own messages unchanged, and the validator never
      // runs.
      var importerResponse = _entityImportInteractor.GetListFromFile<CreateRegion>(file);

      if (!importerResponse.IsSuccess)
      {
        return response.AddInfo(importerResponse.Information);
      }

      var importRegions = new ImportRegions
      {
        Items = importerResponse.Data,
      };

      // Validation messages are added to the same response, so its IsSuccess reflects the outcome
      // of validation.
      await response.AddValidationAsync(_importRegionsValidator, importRegions);

      if (response.IsSuccess)
      {
        // The rows saved are the same list that was just validated, and the initiating user's id
        // is passed with them.
        await _regionImportRepository.ImportRegions(importerResponse.Data, initiatingUser.Id);
        return response.AddInfo<Success>("Regions imported successfully");
      }
    }
    catch (Exception ex)
    {
      LogAdapter.Error(_logger, "A problem occurred while importing Regions", ex);
      response.AddInfo<Failure>("A problem occurred while importing Regions");
    }

    // This is reached when validation failed or an exception was caught, and the response carries
    // those messages back to the caller.
    return response;
  }

  /// <summary>
  /// This follows the same steps as Import but never calls the repository, so it serves as a dry
  /// run.
  /// </summary>
  public async Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser)
  {
    ServiceLayerResponse response = new();

    try
    {
      var state = await _cachedParametersRepository.GetApplicationFeatureState();
      if (!state.IsRegionsEnabled)
      {
        return response.AddInfo<Conflict>("Regions are disabled");
      }

      var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportRegions, initiatingUser);
      if (!authorized)
      {
        return response.AddInfo<Unauthorized>("User is not authorized to import Regions");
      }

      var importerResponse = _entityImportInteractor.GetListFromFile<CreateRegion>(file);

      if (!importerResponse.IsSuccess)
      {
        return response.AddInfo(importerResponse.Information);
      }

      var importRegions = new ImportRegions
      {
        Items = importerResponse.Data,
      };

      await response.AddValidationAsync(_importRegionsValidator, importRegions);
      // Row numbers in the validation messages are reformatted for display, a step that Import
      // does not take.
      EntityImportInteractor.FormatImportRowNumbers(response);
    }
    catch (Exception ex)
    {
      LogAdapter.Error(_logger, "A problem occurred while validating import data", ex);
      response.AddInfo<Failure>("A problem occurred while validating import data");
    }

    return response;
  }

  /// <summary>
  /// The ImportRegions claim also guards the template download, and no try block surrounds these
  /// calls, so an exception from them reaches the caller.
  /// </summary>
  public async Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type)
  {
    var state = await _cachedParametersRepository.GetApplicationFeatureState();
    if (!state.IsRegionsEnabled)
    {
      return new ServiceLayerResponse<byte[]>().AddInfo<Conflict>("Regions are disabled");
    }

    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportRegions, initiatingUser))
    {
      return new ServiceLayerResponse<byte[]>().AddInfo<Unauthorized>("User is not authorized to export Region Import Template");
    }

    return _entityImportInteractor.GenerateExportTemplate<CreateRegion>(type);
  }
}
