/*
 * Handles department spreadsheet work: a real import, a dry-run validation and a blank template
 * export. Each method first checks that the departments feature is enabled and then that the user
 * holds the ImportDepartment claim, returning at the first check that fails. Import and
 * ValidateImport both parse the file into CreateDepartment items, wrap them in ImportDepartments
 * and run the same injected validator. Only Import writes to the repository, and only when
 * validation leaves the response successful.
 */
using System;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Departments.Import.Interfaces;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Departments.Import.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Export;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Departments.Import
{
  public class DepartmentImportInteractor : IDepartmentImportInteractor
  {
    private readonly IDepartmentImportRepository _departmentImportRepository;
    private readonly ILogger<DepartmentImportInteractor> _logger;
    private readonly IEntityImportInteractor _entityImportInteractor;
    private readonly ICachedParametersRepository _cachedParametersRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    /// <summary>
    /// This one validator serves both Import and ValidateImport, so a dry run reports exactly the
    /// rules that would block a real import.
    /// </summary>
    private readonly IValidator<ImportDepartments> _importDepartmentsValidator;

    public DepartmentImportInteractor(
      IDepartmentImportRepository departmentImportRepository,
      ILogger<DepartmentImportInteractor> logger,
      IEntityImportInteractor entityImportInteractor,
      ICachedParametersRepository cachedParametersRepository,
      IClaimsAuthorizer claimsAuthorizer,
      IValidator<ImportDepartments> importDepartmentsValidator)
    {
      _departmentImportRepository = departmentImportRepository;
      _logger = logger;
      _entityImportInteractor = entityImportInteractor;
      _cachedParametersRepository = cachedParametersRepository;
      _claimsAuthorizer = claimsAuthorizer;
      _importDepartmentsValidator = importDepartmentsValidator;
    }

    /// <summary>
    /// The feature check comes before authorization, so when departments are disabled every caller
    /// gets Conflict, whether or not they are authorized.
    /// </summary>
    public async Task<ServiceLayerResponse> Import(
      FileAttachment file,
      IUserIds initiatingUser)
    {
      var response = new ServiceLayerResponse();

      try
      {
        var features = await _cachedParametersRepository.GetApplicationFeatureState();
        if (!features.IsDepartmentsEnabled)
        {
          return response.AddInfo<Conflict>("Departments are disabled");
        }

        if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportDepartment, initiatingUser))
        {
          return response.AddInfo<Unauthorized>("User is not authorized to import Departments");
        }

        if (file == null)
        {
          return response.AddInfo<Error>("No file has been uploaded.");
        }

        if (file.Content == null)
        {
          return response.AddInfo<Error>("No file content has been uploaded.");
        }

        // When parsing fails, its information is copied into the response and nothing further
        // runs.
        var getDepartmentsResponse = _entityImportInteractor.GetListFromFile<Models.Department.CreateDepartment>(file);

        if(!getDepartmentsResponse.IsSuccess)
          return response.AddInfo(getDepartmentsResponse.Information);

        // The list pattern matches both a null list and an empty list, so either returns this
        // message before validation runs.
        if (getDepartmentsResponse.Data is null or [])
          return response.AddInfo<Error>("No Departments were found in the provided file.");

        var importDepartments = new ImportDepartments { Items = getDepartmentsResponse.Data };

        await response.AddValidationAsync(_importDepartmentsValidator, importDepartments);

        // The write depends on what validation added to the response, so a single failing rule on
        // any item blocks the whole batch.
        if (response.IsSuccess)
        {
          // The initiating user's Id goes with the items into the repository.
          await _departmentImportRepository.ImportDepartments(importDepartments.Items, initiatingUser.Id);
          response.AddInfo<Success>("Departments imported successfully");
        }
      }
      catch (Exception e)
      {
        // The exception is logged and turned into a Failure response instead of being rethrown. If
        // the repository write throws, no Success message is added.
        _logger.Error("A problem occurred while importing Departments", e);
        response.AddInfo<Failure>("A problem occurred while importing Departments");
      }

      return response;
    }

    /// <summary>
    /// Runs the same gates, parsing and validation as Import, but never writes. This lets a caller
    /// see every validation message before importing.
    /// </summary>
    public async Task<ServiceLayerResponse> ValidateImport(
      FileAttachment file,
      IUserIds initiatingUser)
    {
      var response = new ServiceLayerResponse();

      try
      {
        var features = await _cachedParametersRepository.GetApplicationFeatureState();
        if (!features.IsDepartmentsEnabled)
        {
          return response.AddInfo<Conflict>("Departments are disabled");
        }

        if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportDepartment, initiatingUser))
        {
          return response.AddInfo<Unauthorized>("User is not authorized to import Departments");
        }

        var getDepartmentsResponse = _entityImportInteractor.GetListFromFile<Models.Department.CreateDepartment>(file);

        if (!getDepartmentsResponse.IsSuccess)
          return response.AddInfo(getDepartmentsResponse.Information);

        // There is no null or empty check on Data here, so an empty result is reported by whatever
        // the injected validator says about empty Items.
        var importDepartments = new ImportDepartments { Items = getDepartmentsResponse.Data };

        await response.AddValidationAsync(_importDepartmentsValidator, importDepartments);
        // Runs after validation so that it works on the messages validation just added.
        EntityImportInteractor.FormatImportRowNumbers(response);
      }
      catch (Exception e)
      {
        _logger.Error("A problem occurred while validating import data", e);
        response.AddInfo<Failure>("A problem occurred while validating import data");
      }

      return response;
    }

    /// <summary>
    /// This method has no try/catch, so exceptions from the feature, authorization or template
    /// calls reach the caller. The template follows the CreateDepartment shape in the requested
    /// export type.
    /// </summary>
    public async Task<ServiceLayerResponse<byte[]>> ExportTemplate(
      IUserIds initiatingUser, ExportType type)
    {
      var features = await _cachedParametersRepository.GetApplicationFeatureState();
      if (!features.IsDepartmentsEnabled)
      {
        return new ServiceLayerResponse<byte[]>().AddInfo<Conflict>("Departments are disabled");
      }

      if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportDepartment, initiatingUser))
      {
        return new ServiceLayerResponse<byte[]>().AddInfo<Unauthorized>("User is not authorized to export Department Import Template");
      }

      return _entityImportInteractor.GenerateExportTemplate<Models.Department.CreateDepartment>(type);
    }
  }
}
