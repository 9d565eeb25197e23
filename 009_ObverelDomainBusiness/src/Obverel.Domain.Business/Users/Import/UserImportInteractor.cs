/*
 * Handles spreadsheet-based user import for one initiating user: a full import, a validation-only
 * pass, and generation of a blank template. Each public method first checks the ImportUserData
 * claim. Each then works inside a try block that logs exceptions and turns them into a Failure
 * response. Import and ValidateImport parse the file with column aliases taken from the active
 * user-defined fields, wrap the rows in ImportUsers and run the validator; only Import goes on to
 * the orchestrator. ExportTemplate joins reflected static columns with active UDF columns and
 * reference-data columns, and builds the instruction sheet that goes with the template.
 */
using FluentValidation;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Users.Import.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Models.Import;
using Obverel.Domain.Models.User.Import;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users.Import;

public partial class UserImportInteractor : IUserImportInteractor
{
    /// <summary>
    /// Performs the transactional writes once a file has been parsed and validated.
    /// </summary>
    private readonly IEntityImportOrchestrator _entityImportOrchestrator;
    private readonly IValidator<ImportUsers> _importUsersValidator;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IEntityImportInteractor _entityImportInteractor;
    /// <summary>
    /// Supplies the active UDF column definitions, their header aliases and the reference-data
    /// columns for the template.
    /// </summary>
    private readonly IUserImportReferenceDataProvider _userImportReferenceDataProvider;
    private readonly ILogger<UserImportInteractor> _logger;
    
    public UserImportInteractor(IEntityImportOrchestrator entityImportOrchestrator, IValidator<ImportUsers> importUsersValidator, IClaimsAuthorizer claimsAuthorizer, IEntityImportInteractor entityImportInteractor, IUserImportReferenceDataProvider userImportReferenceDataProvider, ILogger<UserImportInteractor> logger)
    {
        _entityImportOrchestrator = entityImportOrchestrator;
        _importUsersValidator = importUsersValidator;
        _claimsAuthorizer = claimsAuthorizer;
        _entityImportInteractor = entityImportInteractor;
        _userImportReferenceDataProvider = userImportReferenceDataProvider;
        _logger = logger;
    }

    /// <summary>
    /// Steps run in a fixed order and each one returns early on failure: authorization, file
    /// parsing, validation, then the orchestrator. Nothing is written unless every earlier step
    /// succeeds.
    /// </summary>
    public async Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportUserData, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to import Users");
            }

            // Aliases come from the UDF definitions active at this moment and let the parser match
            // UDF headers in the file.
            var udfColumnAliases = await GetUdfColumnAliasesAsync();
            var fileResponse = _entityImportInteractor.GetListFromFile<UserForImport>(file, udfColumnAliases);
            if (!fileResponse.IsSuccess)
            {
                // Parser messages are copied into this response, so the caller sees parsing
                // problems in the same shape as other results.
                return response.AddInfo(fileResponse.Information);
            }

            var importUsers = new ImportUsers
            {
                Items = fileResponse.Data
            };
            
            // Validation messages are added to the response itself. If they leave it unsuccessful,
            // the method returns them without touching storage.
            await response.AddValidationAsync(_importUsersValidator, importUsers);

            if (!response.IsSuccess)
            {
                return response;
            }

            // The orchestrator catches its own exceptions, so a failed write arrives here as an
            // unsuccessful response whose messages are copied across.
            var orchestratorResponse = await _entityImportOrchestrator.ImportUsers(importUsers, initiatingUser);
            
            if (!orchestratorResponse.IsSuccess)
            {
                return response.AddInfo(orchestratorResponse.Information);
            }
            
            // Success is added only after the orchestrator has reported success.
            response.AddInfo<Success>("Users imported successfully");
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while importing Users", e);
            response.AddInfo<Failure>("A problem occurred while importing Users");
        }
        
        return response;
    }
    
    /// <summary>
    /// Runs the same authorization, parsing and validation as Import but never calls the
    /// orchestrator, so nothing is stored.
    /// </summary>
    public async Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportUserData, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to import Users");
            }

            var udfColumnAliases = await GetUdfColumnAliasesAsync();
            var fileResponse = _entityImportInteractor.GetListFromFile<UserForImport>(file, udfColumnAliases);
            if (!fileResponse.IsSuccess)
            {
                return response.AddInfo(fileResponse.Information);
            }
                
            var importUsers = new ImportUsers
            {
                Items = fileResponse.Data
            };
            
            // Unlike Import, there is no early return after validation; the response carries
            // whatever messages validation produced.
            await response.AddValidationAsync(_importUsersValidator, importUsers);
            
            // Row numbers in the response's messages are reformatted whether validation passed or
            // failed.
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
    /// The template is built from three parts. The static columns come from UserForImport, and the
    /// active UDF columns are added after them. The reference-data columns back the drop-downs the
    /// instructions mention.
    /// </summary>
    public async Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type)
    {
        var response = new ServiceLayerResponse<byte[]>();

        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ImportUserData, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to import Users");
            }

            var activeUdfColumns = await _userImportReferenceDataProvider.GetActiveUdfColumnDefinitions();
            // Reference data depends on the initiating user and is materialized once with ToList
            // before being passed on.
            var referenceDataColumns = (await _userImportReferenceDataProvider.GetReferenceDataColumns(initiatingUser)).ToList();
            // Static columns come first, so UDF columns always follow the built-in ones in the
            // template.
            var columns = GetStaticColumnDefinitions<UserForImport>().Concat(activeUdfColumns).ToList();

            // On success the generator's response is returned directly; this method's own response
            // is used only for the unauthorized and failure cases.
            return await _entityImportInteractor.GenerateExportTemplate<UserForImport>(
                type, GenerateImportInstructions(activeUdfColumns), referenceDataColumns, columns);
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while exporting the Users import template", e);
            response.AddInfo<Failure>("A problem occurred while exporting the Users import template");
        }

        return response;
    }

    /// <summary>
    /// Fixed text describes the built-in columns. A UDF section follows only when at least one UDF
    /// is active; with none, the list ends at the Email/Sms line.
    /// </summary>
    private static List<InstructionRow> GenerateImportInstructions(List<ColumnDefinition> activeUdfColumns)
    {
        var instructions = new List<InstructionRow>
        {
            InstructionRow.Header("Import Template Instructions"),
            InstructionRow.Rich(
            [
                new InstructionSegment { Text = " - Column labels that are " },
                new InstructionSegment { Text = "highlighted", IsBold = true, IsRed = true },
                new InstructionSegment { Text = " are mandatory; all other columns are not required" }
            ]),
            InstructionRow.Spacer(),
            InstructionRow.Header("Users"),
            InstructionRow.Required("Required Fields: UserID, FirstName, LastName, PrimaryOrganizationID, TimeZoneID **"),
            InstructionRow.Plain(" - UserID must be a unique character field: 50 characters (value cannot be duplicated in spreadsheet or already exist)"),
            InstructionRow.Plain(" - FirstName; LastName: 50 characters"),
            InstructionRow.Plain(" - PrimaryOrganizationID; This is the OrganizationID of the User. Click in the cell and choose the Organization from the drop-down list."),
            InstructionRow.Plain(" - LocationID; This is the LocationID of the User. Click in the cell and choose the Location from the drop-down list."),
            InstructionRow.Plain(" - TimeZoneID; This is the TimeZoneID of the User. Click in the cell and choose the Time Zone from the drop-down list."),
            InstructionRow.Plain(" - TimeZoneDlt a bit field: 1 indicates the \"Adjust dates/times during Daylight Saving Time\" option will be checked; otherwise use 0 (zero). Defaults to false (0)"),
            InstructionRow.Plain(" - IsActive is a bit field:  1 (one) indicates the \"Active\" option will be checked; otherwise use 0 (zero). Defaults to true (1)"),
            InstructionRow.Plain(" - CanLogin is a bit field: 1 (one) indicates the \"Can Log In\" option will be checked; otherwise use 0 (zero). Defaults to true (1)"),
            InstructionRow.Plain(" - AuthenticationTypeID; This denotes how the User will authenticate. Click in the cell and choose the Authentication Type from the drop-down list. Defaults to 1 (Standard authentication)"),
            InstructionRow.Plain("      - ** If the AuthenticationTypeID = 3, AuthenticationSource and AuthenticationUserId are both required."),
            InstructionRow.Plain("      - AuthenticationSource should be set to the same value as the Domain field of the ADFS, Azure or OIDC provider"),
            InstructionRow.Plain("      - AuthenticationUserId should be the user's email, SID, OID, or SamAccountName. Email is recommended.  However, SamAccount is recommended for ADFS"),
            InstructionRow.Plain(" - Address1; Address2; City; Phone: 50 characters"),
            InstructionRow.Plain(" - State; Zip; Country: 20 characters"),
            InstructionRow.Plain(" - Email; Sms: 100 characters")
        };

        if (activeUdfColumns.Count > 0)
        {
            AddUdfInstructions(instructions, activeUdfColumns);
        }

        return instructions;
    }
    
    /// <summary>
    /// Adds one line per UDF kind that is present, judged by property-name prefix, so at most three
    /// lines follow the header. Example: active UdfText1 and UdfList2 produce the text and list
    /// lines but no date line. A UDF whose name matches none of the three prefixes adds no line of
    /// its own.
    /// </summary>
    private static void AddUdfInstructions(List<InstructionRow> instructions, List<ColumnDefinition> activeUdfColumns)
    {
        instructions.Add(InstructionRow.Spacer());
        instructions.Add(InstructionRow.Header("User Defined Fields"));

        var hasUdfText = activeUdfColumns.Any(c => c.PropertyName.StartsWith("UdfText"));
        var hasUdfDate = activeUdfColumns.Any(c => c.PropertyName.StartsWith("UdfDate"));
        var hasUdfList = activeUdfColumns.Any(c => c.PropertyName.StartsWith("UdfList"));

        if (hasUdfText)
        {
            instructions.Add(InstructionRow.Plain("- Text type User UDFs: 50 characters"));
        }
        
        if (hasUdfDate)
        {
            instructions.Add(InstructionRow.Plain("- Date type User UDFs: enter a valid date value"));
        }
        
        if (hasUdfList)
        {
            instructions.Add(InstructionRow.Plain("- List type User UDFs: enter the ID of the list item. Click in the cell and choose the appropriate value from the drop-down list."));
        }
    }
    
    /// <summary>
    /// Reflects the public properties of T and drops those marked with
    /// OptionalImportColumnAttribute. Ordering by metadata token gives a repeatable column order,
    /// because GetProperties itself does not guarantee one. Each remaining property name becomes
    /// one column.
    /// </summary>
    private static List<ColumnDefinition> GetStaticColumnDefinitions<T>()
    {
        return typeof(T).GetProperties()
            .Where(p => !p.IsDefined(typeof(OptionalImportColumnAttribute), false))
            .OrderBy(p => p.MetadataToken)
            .Select(p => new ColumnDefinition($"{p.Name}"))
            .ToList();
    }
    
    /// <summary>
    /// Fetches the active UDF definitions on every call and turns them into aliases, so each import
    /// uses whichever UDFs are active at that moment.
    /// </summary>
    private async Task<IDictionary<string, string>> GetUdfColumnAliasesAsync()
    {
        var udfDefinitions = await _userImportReferenceDataProvider.GetActiveUdfColumnDefinitions();
        return _userImportReferenceDataProvider.GetColumnAliases(udfDefinitions);
    }
}
