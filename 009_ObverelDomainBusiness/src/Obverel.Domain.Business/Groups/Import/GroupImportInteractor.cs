/*
 * Handles group imports from an uploaded file through three entry points: a full import, a
 * validation-only check, and a blank template download. Import and ValidateImport start the same
 * way: both check the Groups_Import claim, parse the file into GroupForImport rows through the
 * entity import interactor, wrap them in ImportGroups and run the FluentValidation validator,
 * collecting every outcome in one ServiceLayerResponse. Only Import then passes the validated set
 * to the orchestrator. ExportTemplate combines drop-down reference data from the group reference
 * provider with the fixed instruction rows built here.
 */
using FluentValidation;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Exporting;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Groups.Import.Interfaces;
using Obverel.Domain.Business.Users.Import.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Models.Group.Import;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Groups.Import
{
    public class GroupImportInteractor(
        IEntityImportOrchestrator entityImportOrchestrator,
        IValidator<ImportGroups> importGroupsValidator,
        IClaimsAuthorizer claimsAuthorizer,
        IEntityImportInteractor entityImportInteractor,
        IGroupImportReferenceDataProvider groupImportReferenceDataProvider,
        ILogger<GroupImportInteractor> logger)
        : IGroupImportInteractor
    {
        private readonly IEntityImportOrchestrator _entityImportOrchestrator = entityImportOrchestrator;
        private readonly IValidator<ImportGroups> _importGroupsValidator = importGroupsValidator;
        private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer;
        private readonly IEntityImportInteractor _entityImportInteractor = entityImportInteractor;
        private readonly IGroupImportReferenceDataProvider _groupImportReferenceDataProvider = groupImportReferenceDataProvider;
        private readonly ILogger<GroupImportInteractor> _logger = logger;

        /// <summary>
        /// Returns at the first failing step, so no later step runs for an unauthorized user or an
        /// unreadable file. Any exception is logged and turned into a Failure entry instead of
        /// reaching the caller.
        /// </summary>
        public async Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser)
        {
            ServiceLayerResponse response = new();

            try
            {
                if (!await _claimsAuthorizer.Authorize(Models.Authorization.AuthorizationClaim.Groups_Import, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to import Groups");
                }

                ServiceLayerResponse<List<GroupForImport>> groupResult = _entityImportInteractor.GetListFromFile<GroupForImport>(file);

                if (!groupResult.IsSuccess)
                {
                    // Parse errors are copied into the response unchanged, so the caller sees
                    // exactly the information the entity import interactor produced.
                    return response.AddInfo(groupResult.Information);
                }

                // Data is treated as non-null once IsSuccess holds.
                ImportGroups importGroups = new() { Items = groupResult.Data! };

                await response.AddValidationAsync(_importGroupsValidator, importGroups);

                // Validation results were added to this same response, so IsSuccess here reflects
                // the validator. A single failing rule skips the import, and the response is
                // returned carrying only the validation messages.
                if (response.IsSuccess)
                {
                    ServiceLayerResponse result = await _entityImportOrchestrator.ImportGroups(importGroups, initiatingUser);

                    // On orchestrator failure its information is appended and returned without the
                    // Success entry.
                    if (!result.IsSuccess)
                    {
                        return response.AddInfo(result.Information);
                    }

                    response.AddInfo<Success>("Groups imported successfully");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, "A problem occurred while importing Groups", ex);
                response.AddInfo<Failure>("A problem occurred while importing Groups");
            }

            return response;
        }

        /// <summary>
        /// Runs the same authorization, parsing and validation as Import but never calls the
        /// orchestrator, so nothing is saved; a caller can check a file this way before importing
        /// it.
        /// </summary>
        public async Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser)
        {
            ServiceLayerResponse response = new();

            try
            {
                if (!await _claimsAuthorizer.Authorize(Models.Authorization.AuthorizationClaim.Groups_Import, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to import Groups");
                }

                ServiceLayerResponse<List<GroupForImport>> groupResult = _entityImportInteractor.GetListFromFile<GroupForImport>(file);

                if (!groupResult.IsSuccess)
                {
                    return response.AddInfo(groupResult.Information);
                }

                ImportGroups groups = new() { Items = groupResult.Data! };
                await response.AddValidationAsync(_importGroupsValidator, groups);
                // Only this path passes the validation output through FormatImportRowNumbers;
                // Import returns its validation messages without it.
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
        /// Drop-down reference columns are fetched only for Excel2007; any other export type gets
        /// an empty list and a template with instructions only. There is no exception handling
        /// here, because the reference provider catches its own errors and returns whatever columns
        /// it built.
        /// </summary>
        public async Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type)
        {
            List<ReferenceDataColumn> referenceDataColumns = type == ExportType.Excel2007
                ? [.. await _groupImportReferenceDataProvider.GetReferenceDataColumns(initiatingUser)]
                :
                [];

            List<InstructionRow> instructions = GenerateImportInstructions();

            return await _entityImportInteractor.GenerateExportTemplate<GroupForImport>(type, instructions, referenceDataColumns);
        }

        /// <summary>
        /// Builds the fixed instruction sheet, with rows appearing in list order: a general header,
        /// a note that highlighted labels are mandatory, a spacer, then the Groups section giving
        /// each column's limits and defaults. The text is static and reads no reference data or
        /// validator rules.
        /// </summary>
        private static List<InstructionRow> GenerateImportInstructions()
        {
            List<InstructionRow> instructions =
            [
                InstructionRow.Header("Import Template Instructions"),
                InstructionRow.Rich(new InstructionSegment { Text = " - Column labels that are " }, new InstructionSegment { Text = "highlighted", IsBold = true, IsRed = true }, new InstructionSegment { Text = " are mandatory; all other columns are not required" }),
                InstructionRow.Spacer(),

                // Groups
                InstructionRow.Header("Groups"),
                InstructionRow.Required("Required Fields: ID, DisplayName, PrimaryOrganizationID"),
                InstructionRow.Plain(" - ID must be a unique character field: 50 characters (value cannot be duplicated in spreadsheet or already exist)"),
                InstructionRow.Plain(" - DisplayName: 50 characters"),
                InstructionRow.Plain(" - IsActive is a bit field:  1 (one) indicates the \"Active\" option will be checked; otherwise use 0 (zero). Defaults to true (1)"),
                InstructionRow.Plain(" - PrimaryOrganizationID: This is the OrganizationID of the User. Click in the cell and choose the Organization from the drop-down list."),
                InstructionRow.Plain(" - IsAgentOnly is a bit field; 1 (one) indicates that this Group will allow Licensed permissions. Otherwise use 0 (zero). Defaults to false (0)"),
                InstructionRow.Plain(" - Email; Sms: 100 characters"),
                InstructionRow.Plain(" - Phone: 50 characters"),
                InstructionRow.Plain(" - DepartmentID: This is the DepartmentID of the User. Click in the cell and choose the Department from the drop-down list."),
                InstructionRow.Plain(" - IsRoundRobin is a bit field; 1 (one) indicates that this Group will assign to an individual member on a rotating basis. Otherwise use 0 (zero)."),
            ];

            return instructions;
        }
    }
}
