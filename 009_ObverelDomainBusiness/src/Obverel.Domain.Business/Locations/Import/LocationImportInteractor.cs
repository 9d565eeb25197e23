/*
 * Imports locations from an uploaded file, validates such a file without saving it, and builds a
 * blank import template. Import and ValidateImport pass the same gates: the locations feature must
 * be enabled and the user must hold the IMPORT claim. Both then parse rows through the entity
 * import interactor, map them to CreateLocation items and run the ImportLocations validator on
 * them. Import writes to the repository only when that validation succeeds, while ValidateImport
 * formats row numbers in the messages and returns them. ExportTemplate requires the EXPORT claim
 * and passes column instructions and organization and region reference columns to the template
 * generator. Each public method catches exceptions, logs them and returns a Failure message.
 */
using FluentValidation;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Locations.Import.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Locations.Import.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Location.Import;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Locations.Import
{
    public class LocationImportInteractor : ILocationImportInteractor
    {
        private readonly ILocationImportRepository _locationImportRepository;
        private readonly ILogger<LocationImportInteractor> _logger;
        private readonly IEntityImportInteractor _entityImportInteractor;
        private readonly ICachedParametersRepository _cachedParametersRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IValidator<ImportLocations> _importLocationsValidator;
        private readonly ILocationImportReferenceDataProvider _referenceDataProvider;

        public LocationImportInteractor(
            ILocationImportRepository locationImportRepository,
            ILogger<LocationImportInteractor> logger,
            IEntityImportInteractor entityImportInteractor,
            ICachedParametersRepository cachedParametersRepository,
            IClaimsAuthorizer claimsAuthorizer,
            IValidator<ImportLocations> importLocationsValidator,
            ILocationImportReferenceDataProvider referenceDataProvider)
        {
            _locationImportRepository = locationImportRepository;
            _logger = logger;
            _entityImportInteractor = entityImportInteractor;
            _cachedParametersRepository = cachedParametersRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _importLocationsValidator = importLocationsValidator;
            _referenceDataProvider = referenceDataProvider;
        }

        /// <summary>
        /// The checks run in a fixed order: feature state, authorization, file, content, parsing,
        /// non-empty list, then validation. The first check that fails returns the response with
        /// only that message.
        /// </summary>
        public async Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            try
            {
                var featureState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!featureState.IsLocationsEnabled)
                {
                    // A disabled feature is reported as Conflict before authorization is checked,
                    // so even an authorized user gets this message.
                    return response.AddInfo<Conflict>("Locations are disabled");
                }

                var authorization = await _claimsAuthorizer.Authorize(AuthorizationClaim.IMPORT, initiatingUser);
                if (!authorization)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to import Locations");
                }

                // File checks come after authorization, so an unauthorized caller gets
                // Unauthorized even when no file was uploaded.
                if (file == null)
                {
                    return response.AddInfo<Error>("No file has been uploaded.");
                }

                if (file.Content == null)
                {
                    return response.AddInfo<Error>("No file content has been uploaded.");
                }

                // On a parse failure, the parser's own information messages are copied into the
                // response unchanged.
                var lettersResponse = _entityImportInteractor.GetListFromFile<LocationForImport>(file);
                if (!lettersResponse.IsSuccess)
                {
                    return response.AddInfo(lettersResponse.Information);
                }

                var domainLocations = lettersResponse.Data;
                // A null list and an empty list both give the same "No Locations" error.
                if (domainLocations == null || domainLocations.Count <= 0)
                {
                    return response.AddInfo<Error>("No Locations were found in the provided file.");
                }

                // Items are mapped from the same parsed list that was just checked for null and
                // empty.
                var importLocations = new ImportLocations
                {
                    Items = MapToCreateLocations(lettersResponse.Data)
                };

                // Validator failures are added to the response, so IsSuccess on the next line
                // reflects them.
                await response.AddValidationAsync(_importLocationsValidator, importLocations);

                // Only a fully valid batch is written. If any item fails, nothing is imported and
                // the validation messages are returned instead.
                if (response.IsSuccess)
                {
                    // The initiating user's Id is passed to the repository together with the whole
                    // mapped batch in one call.
                    await _locationImportRepository.ImportLocations(importLocations.Items, initiatingUser.Id);
                    // The success message is added only after the repository call completes
                    // without throwing.
                    response.AddInfo<Success>("Locations imported successfully");
                }
            }
            catch (Exception exception)
            {
                _logger.Error("A problem occurred while importing Locations", exception);
                response.AddInfo<Failure>("A problem occurred while importing Locations");
            }

            return response;
        }

        /// <summary>
        /// Follows Import's steps but never writes, and it has no file or row-count checks of its
        /// own. An empty parsed list is reported by the validator's NotEmpty rule.
        /// </summary>
        public async Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            try
            {
                var featureState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!featureState.IsLocationsEnabled)
                {
                    return response.AddInfo<Conflict>("Locations are disabled");
                }

                var authorization = await _claimsAuthorizer.Authorize(AuthorizationClaim.IMPORT, initiatingUser);
                if (!authorization)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to import Locations");
                }

                var lettersResponse = _entityImportInteractor.GetListFromFile<LocationForImport>(file);
                if (!lettersResponse.IsSuccess)
                {
                    return response.AddInfo(lettersResponse.Information);
                }

                var importLocations = new ImportLocations
                {
                    Items = MapToCreateLocations(lettersResponse.Data)
                };
                
                await response.AddValidationAsync(_importLocationsValidator, importLocations);

                // Row numbers in the collected messages go through the shared entity-import
                // helper. Import does not take this step.
                EntityImportInteractor.FormatImportRowNumbers(response);

                return response;
            }
            catch (Exception exception)
            {
                _logger.Error("A problem occurred while validating import data", exception);
                response.AddInfo<Failure>("A problem occurred while validating import data");
            }

            return response;
        }

        /// <summary>
        /// Requires the EXPORT claim, unlike the two import methods, which require IMPORT.
        /// </summary>
        public async Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type)
        {
            var response = new ServiceLayerResponse<byte[]>();

            try
            {
                var featureState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!featureState.IsLocationsEnabled)
                {
                    response.AddInfo<Conflict>("Locations are disabled");
                    return response;
                }

                var authorization = await _claimsAuthorizer.Authorize(AuthorizationClaim.EXPORT, initiatingUser);
                if (!authorization)
                {
                    response.AddInfo<Unauthorized>("User is not authorized to export Locations");
                    return response;
                }

                // The first row is a header with no column name. Each later row gives a column
                // name, required flag, options, default, example and notes, in that order. The 16
                // column names match LocationForImport properties, and only Id and Name are marked
                // required.
                var instructions = new List<Business.EntityImports.Exporting.Models.InstructionRow>
                {
                    new Business.EntityImports.Exporting.Models.InstructionRow(null, "Required", "Options", "Default", "Example", "Notes"),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Id", "Yes", null, null, "LocationAlpha", "Must be unique if provided."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Name", "Yes", null, null, "Location Alpha"),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Address1", null, null, null, "123 Main St"),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Address2", null, null, null, "Suite 200"),
                    new Business.EntityImports.Exporting.Models.InstructionRow("City", null, null, null, "Atlanta"),
                    new Business.EntityImports.Exporting.Models.InstructionRow("State", null, null, null, "GA", "2-char state/province code."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Zip", null, null, null, "30350", "Max 100 characters."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Country", null, null, null, "USA", "3-char code."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Phone", null, null, null, "799-222-3333", "Max 20 characters."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Email", null, null, null, "location.alpha@example.com", "Valid email format."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("ContactPerson", null, null, null, "Jane Smith", "Max 100 characters."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("RegionId", null, null, null, "2", "Numeric."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Udf1", null, null, null, "North Atlanta", "Max 100 characters."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Udf2", null, null, null, "Afternoon", "Max 100 characters."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("Udf3", null, null, null, "Bay 2", "Max 100 characters."),
                    new Business.EntityImports.Exporting.Models.InstructionRow("OrganizationId", null, null, null, "3", "Numeric."),
                };

                var exampleLocations = new List<LocationForImport>();

                var exampleLocation1 = new LocationForImport
                {
                    Id = "LocationAlpha",
                    Name = "Location Alpha",
                    Address1 = "123 Main St",
                    Address2 = "Suite 200",
                    City = "Atlanta",
                    State = "GA",
                    Zip = "30350",
                    Country = "USA",
                    Phone = "799-222-3333",
                    Email = "location.alpha@example.com",
                    ContactPerson = "Jane Smith",
                    RegionId = 2,
                    Udf1 = "North Atlanta",
                    Udf2 = "Afternoon",
                    Udf3 = "Bay 2",
                    OrganizationId = 3
                };
                exampleLocations.Add(exampleLocation1);

                // The provider returns only the organization and region columns whose lookups
                // succeed and return rows, so this may be an empty list.
                var referenceColumns = await _referenceDataProvider.GetReferenceDataColumns(initiatingUser);

                // The generator's response is returned directly, so the local response is used
                // only on early exits and exceptions.
                return await _entityImportInteractor.GenerateExportTemplate<LocationForImport>(type, instructions, referenceColumns);
            }
            catch (Exception exception)
            {
                _logger.Error("A problem occurred while creating the export file", exception);
                response.AddInfo<Failure>("A problem occurred while creating the export file");
            }

            return response;
        }

        /// <summary>
        /// Copies each parsed row field by field into a CreateLocation and keeps the row order, so
        /// the nth item corresponds to the nth parsed row.
        /// </summary>
        private static List<Models.Location.CreateLocation> MapToCreateLocations(List<LocationForImport> locations)
        {
            return locations.Select(l => new Models.Location.CreateLocation
            {
                Name = l.Name,
                Id = l.Id,
                Address1 = l.Address1,
                Address2 = l.Address2,
                City = l.City,
                State = l.State,
                Zip = l.Zip,
                Country = l.Country,
                Phone = l.Phone,
                Email = l.Email,
                ContactPerson = l.ContactPerson,
                RegionId = l.RegionId,
                Udf1 = l.Udf1,
                Udf2 = l.Udf2,
                Udf3 = l.Udf3,
                OrganizationId = l.OrganizationId,
            }).ToList();
        }
    }
}
