/*
 * Authorizes a user, reads an uploaded file into organization rows, checks them, and then stores
 * them, reports the check results, or builds a blank import template. Import and ValidateImport
 * follow the same path: claim check, alias lookup for active UDF columns, parsing through the
 * shared entity import interactor, validation of the raw rows, mapping to CreateOrganization
 * objects, and validation of those. Only Import goes on to write to the repository, and only when
 * the response still reports success. ExportTemplate joins the public properties of
 * OrganizationForImport with the active UDF columns and a generated instruction sheet. All three
 * public methods catch exceptions, log them and return a Failure entry instead of throwing.
 */
using FluentValidation;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Organizations.Import.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Organizations.Import.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Export;
using Obverel.Domain.Models.Import;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Organization.Import;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations.Import;

/// <summary>
/// Provides functionality to import organizations from an attached file and manage the resulting import process.
/// </summary>
public class OrganizationImportInteractor : IOrganizationImportInteractor
{
    #region Declarations

    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IEntityImportInteractor _entityImportInteractor;
    private readonly IOrganizationImportRepository _organizationImportRepository;
    /// <summary>
    /// Supplies the active UDF column definitions, their aliases and the reference data columns; it
    /// is queried on each call, and nothing from it is cached in this class.
    /// </summary>
    private readonly IOrganizationImportReferenceDataProvider _referenceDataProvider;
    private readonly ILogger<OrganizationImportInteractor> _logger;
    /// <summary>
    /// The two validators run one after the other: this one checks the mapped CreateOrganization
    /// objects, and _importFileValidator checks the rows exactly as parsed from the file.
    /// </summary>
    private readonly IValidator<ImportOrganizations> _importOrganizationsValidator;
    private readonly IValidator<ImportOrganizationsFromFile> _importFileValidator;

    #endregion

    #region Constructors

    public OrganizationImportInteractor(
        ILogger<OrganizationImportInteractor> logger,
        IClaimsAuthorizer claimsAuthorizer,
        IEntityImportInteractor entityImportInteractor,
        IOrganizationImportRepository organizationImportRepository,
        IValidator<ImportOrganizations> importOrganizationsValidator,
        IValidator<ImportOrganizationsFromFile> importFileValidator,
        IOrganizationImportReferenceDataProvider referenceDataProvider
    )
    {
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
        _entityImportInteractor = entityImportInteractor;
        _organizationImportRepository = organizationImportRepository;
        _importOrganizationsValidator = importOrganizationsValidator;
        _importFileValidator = importFileValidator;
        _referenceDataProvider = referenceDataProvider;
    }

    #endregion

    #region Exposed methods

    /// <inheritdoc />
    public async Task<ServiceLayerResponse> Import(FileAttachment file, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            // The same PERFORM_ORGANIZATION_IMPORT claim gates import, validation and template
            // export; an unauthorized user gets an Unauthorized entry and no file parsing or
            // database work happens.
            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.PERFORM_ORGANIZATION_IMPORT, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to import Organizations");
            }

            // Aliases are rebuilt from the currently active UDF definitions on every call, so a
            // change to active UDFs applies to the next parse without restarting anything.
            var udfColumnAliases = await GetUdfColumnAliasesAsync();
            var importerResponse = _entityImportInteractor.GetListFromFile<OrganizationForImport>(file, udfColumnAliases);

            if (!importerResponse.IsSuccess)
            {
                // A parse failure hands back the parser's own information entries, and neither
                // validator runs.
                return response.AddInfo(importerResponse.Information);
            }

            var organizationsFromFile = new ImportOrganizationsFromFile { Items = importerResponse.Data };

            // No early return follows this call, so the mapped rows are still built and validated
            // even when the raw rows already failed.
            await response.AddValidationAsync(_importFileValidator, organizationsFromFile);

            // When the parser's Data is null, MapToCreateOrganizations returns null and Items is
            // null; the second validator receives it as is.
            var createOrganizations = new ImportOrganizations
            {
                Items = MapToCreateOrganizations(importerResponse.Data)
            };

            await response.AddValidationAsync(_importOrganizationsValidator, createOrganizations);

            // The success check covers every entry added so far, including both validation passes;
            // all rows go to the repository in one call, tagged with the initiating user's Id.
            if (response.IsSuccess)
            {
                await _organizationImportRepository.ImportOrganizations(createOrganizations.Items, initiatingUser.Id);

                response.AddInfo<Success>("Organizations imported successfully");
            }
        }
        catch (Exception ex)
        {
            // The full exception goes only to the log, while the caller receives a generic
            // message.
            _logger.Error(message: "A problem occurred while importing Organizations", ex);
            response.AddInfo<Failure>("A problem occurred while importing Organizations");
        }
        return response;
    }

    /// <summary>
    /// Validates the provided import file and user information without performing an actual import operation.
    /// </summary>
    /// <remarks>This method performs a dry run of the import validation process, allowing callers to
    /// determine if an import operation would succeed before proceeding with the actual import. No data is imported or
    /// modified as a result of this call.</remarks>
    /// <param name="file">The file containing data to be validated for import. Must not be null and must be a supported file format.</param>
    /// <param name="initiatingUser">The user information associated with the user initiating the import validation. Must not be null.</param>
    /// <returns>A task representing the asynchronous operation. The result contains a ServiceLayerResponse indicating the
    /// outcome of the validation, including any errors or warnings encountered.</returns>
    public async Task<ServiceLayerResponse> ValidateImport(FileAttachment file, IUserIds initiatingUser)
    {
        // Mirrors Import step for step but never touches the repository, so the result shows what
        // Import would report for the same file.
        var response = new ServiceLayerResponse();

        try
        {
            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.PERFORM_ORGANIZATION_IMPORT, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to import Organizations");
            }

            var udfColumnAliases = await GetUdfColumnAliasesAsync();
            var parseResponse = _entityImportInteractor.GetListFromFile<OrganizationForImport>(file, udfColumnAliases);

            if (!parseResponse.IsSuccess)
            {
                return response.AddInfo(parseResponse.Information);
            }

            var organizationsFromFile = new ImportOrganizationsFromFile { Items = parseResponse.Data };

            await response.AddValidationAsync(_importFileValidator, organizationsFromFile);

            var createOrganizations = new ImportOrganizations
            {
                Items = MapToCreateOrganizations(parseResponse.Data)
            };

            await response.AddValidationAsync(_importOrganizationsValidator, createOrganizations);

            // Row numbers in the accumulated entries are reformatted by the shared static helper
            // on EntityImportInteractor before the response is returned.
            EntityImportInteractor.FormatImportRowNumbers(response);

            return response;
        }
        catch (Exception ex)
        {
            _logger.Error(message: "A problem occurred while validating import data", ex);
            response.AddInfo<Failure>("A problem occurred while validating import data");
        }
        // Reached only after an exception, since the try block returns on every other path.
        return response;
    }

    /// <inheritdoc />
    public async Task<ServiceLayerResponse<byte[]>> ExportTemplate(IUserIds initiatingUser, ExportType type)
    {
        // Used only for the unauthorized and exception paths; on success the response built by
        // GenerateExportTemplate is returned directly.
        var response = new ServiceLayerResponse<byte[]>();

        try
        {
            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.PERFORM_ORGANIZATION_IMPORT, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to import Organizations");
            }

            var activeUdfColumns = await _referenceDataProvider.GetActiveUdfColumnDefinitions();

            // Materialized once so the template generator gets a concrete list.
            var referenceDataColumns = (await _referenceDataProvider.GetReferenceDataColumns()).ToList();

            // Column order is fixed: static OrganizationForImport properties first (minus any
            // marked OptionalImportColumnAttribute), then the active UDF columns in the order the
            // provider returned them.
            var columns = GetStaticColumnDefinitions<OrganizationForImport>()
                .Concat(activeUdfColumns)
                .ToList();

            // The same active UDF list drives both the template's columns and its UDF
            // instructions, so the two stay in step.
            var instructions = GenerateImportInstructions(activeUdfColumns);

            return await _entityImportInteractor.GenerateExportTemplate<OrganizationForImport>(
                type,
                instructions,
                referenceDataColumns,
                columns
            );
        }
        catch (Exception ex)
        {
            _logger.Error(message: "A problem occurred while exporting Organizations import template", ex);
            response.AddInfo<Failure>("A problem occurred while exporting Organizations import template");
        }
        return response;
    }

    #endregion

    #region Private methods
    /// <summary>
    /// Generates a list of import instruction rows, including standard instructions and any user-defined field
    /// instructions based on the provided active UDF column definitions.
    /// </summary>
    /// <remarks>If the activeUdfColumns parameter contains UDF column definitions, additional UDF-specific
    /// instructions are added to the result. The returned list always includes standard instructions
    /// related to required fields, formatting, and restrictions.</remarks>
    /// <param name="activeUdfColumns">A list of column definitions representing the active user-defined fields to be included in the import
    /// template. Cannot be null. Only columns with property names beginning with "Udf" are considered for UDF
    /// instructions.</param>
    /// <returns>A list of InstructionRow objects containing both standard and UDF-specific import guidance.</returns>
    private static List<InstructionRow> GenerateImportInstructions(List<ColumnDefinition> activeUdfColumns)
    {
        List<InstructionRow> instructions = [
            InstructionRow.Header("Import Template Instructions"),
            InstructionRow.Rich([
                new() {Text = "- Column labels that are "},
                new() {Text = "highlighted", IsBold = true, IsRed = true },
                new() {Text = " are mandatory; all other columns are not required"},
            ]),
            InstructionRow.Spacer(),
            InstructionRow.Header("Columns"),
            InstructionRow.Required("Required Fields: Name"),
            InstructionRow.Plain("- Name: 100 characters"),
            InstructionRow.Plain("- IsInternal is a bit field: 1 indicates visibility restrictions; while zero (0) has no restrictions. Defaults to false (0)"),
            InstructionRow.Plain("- Address1; Address2; City; ContactPerson; Phone: 50 characters"),
            InstructionRow.Plain("- State; Zip: 20 characters"),
            InstructionRow.Plain("- WebAddress: 1000 characters"),
            InstructionRow.Plain("- Email: 100 characters"),
            InstructionRow.Plain("- EmailDomain: This field is used in conjunction with the IEM feature and helps with creating users and inserting them into the correct Organization.")
        ];

        // With no active UDFs the sheet ends after the EmailDomain line and has no User Defined
        // Fields section.
        if (activeUdfColumns.Count > 0)
        {
            AddUdfInstructions(instructions, activeUdfColumns);
        }

        return instructions;
    }

    /// <summary>
    /// Appends a spacer, a header, and at most one guidance line per UDF kind, chosen by
    /// property-name prefix. A kind with several active columns still gets only one line.
    /// </summary>
    private static void AddUdfInstructions(List<InstructionRow> instructions, List<ColumnDefinition> activeUdfColumns)
    {
        instructions.Add(InstructionRow.Spacer());
        instructions.Add(InstructionRow.Header("User Defined Fields"));

        // Example: active columns UdfText2 and UdfList1 add the text and list lines but no date
        // line; a column matching none of the three prefixes adds nothing beyond the header.
        var hasTextUdfs = activeUdfColumns.Any(c => c.PropertyName.StartsWith("UdfText"));
        var hasDateUdfs = activeUdfColumns.Any(c => c.PropertyName.StartsWith("UdfDate"));
        var hasListUdfs = activeUdfColumns.Any(c => c.PropertyName.StartsWith("UdfList"));

        if (hasTextUdfs)
        {
            instructions.Add(InstructionRow.Plain("- Text type Org UDFs: 50 characters"));
        }
        if (hasDateUdfs)
        {
            instructions.Add(InstructionRow.Plain("- Date type Org UDFs: enter a valid date value"));
        }
        if (hasListUdfs)
        {
            instructions.Add(InstructionRow.Plain("- List type Org UDFs: enter the ID of the list item. Click in the cell and choose the appropriate value from the drop-down list."));
        }
    }

    /// <summary>
    /// Builds one ColumnDefinition per public property of T, named after the property. Sorting by
    /// MetadataToken gives a stable order, because the order returned by GetProperties is not
    /// guaranteed. Only an OptionalImportColumnAttribute placed directly on the property excludes
    /// it, since inherited attributes are ignored.
    /// </summary>
    private static List<ColumnDefinition> GetStaticColumnDefinitions<T>()
    {
        var type = typeof(T);
        return type.GetProperties()
            .Where(p => !p.IsDefined(typeof(OptionalImportColumnAttribute), inherit: false))
            .OrderBy(p => p.MetadataToken)
            .Select(p => new ColumnDefinition(p.Name))
            .ToList();
    }

    /// <summary>
    /// Runs two steps: load the active UDF definitions, then ask the same provider to turn them
    /// into a name-to-alias dictionary for the parser.
    /// </summary>
    private async Task<IDictionary<string, string>> GetUdfColumnAliasesAsync()
    {
        var activeUdfColumns = await _referenceDataProvider.GetActiveUdfColumnDefinitions();
        return _referenceDataProvider.GetColumnAliases(activeUdfColumns);
    }

    /// <summary>
    /// Copies the standard fields one to one and attaches UDF values per row; the output keeps the
    /// input order and length.
    /// </summary>
    private static List<CreateOrganization> MapToCreateOrganizations(List<OrganizationForImport> organizations)
    {
        if (organizations is null)
        {
            // A null list yields null rather than an empty list.
            return null;
        }

        return organizations.Select(o =>
        {
            var org = new CreateOrganization
            {
                Name = o.Name,
                IsInternal = o.IsInternal,
                ContactPerson = o.ContactPerson,
                Email = o.Email,
                Phone = o.Phone,
                Address1 = o.Address1,
                Address2 = o.Address2,
                City = o.City,
                State = o.State,
                Zip = o.Zip,
                WebAddress = o.WebAddress,
                EmailDomain = o.EmailDomain,
            };

            // Each row gets its own list of UDF values, built from that row only.
            AddUdfsIfActive(o, org);

            return org;
        }).ToList();
    }

    /// <summary>
    /// Builds typed UDF values from the fixed UdfText, UdfDate and UdfList properties, using
    /// hard-coded Ids: text 1–5, date 6–7, list 8–12. Whether a value is added depends only on
    /// whether the field holds a usable value.
    /// </summary>
    private static void AddUdfsIfActive(OrganizationForImport o, CreateOrganization org)
    {
        var udfValues = new List<UserDefinedFieldValue>();

        // Null, empty or whitespace-only text is skipped; any other text is stored exactly as
        // given, without trimming.
        if (!string.IsNullOrWhiteSpace(o.UdfText1))
        {
            udfValues.Add(new TextUserDefinedFieldValue { Id = 1, Value = o.UdfText1 });
        }
        if (!string.IsNullOrWhiteSpace(o.UdfText2))
        {
            udfValues.Add(new TextUserDefinedFieldValue { Id = 2, Value = o.UdfText2 });
        }
        if (!string.IsNullOrWhiteSpace(o.UdfText3))
        {
            udfValues.Add(new TextUserDefinedFieldValue { Id = 3, Value = o.UdfText3 });
        }
        if (!string.IsNullOrWhiteSpace(o.UdfText4))
        {
            udfValues.Add(new TextUserDefinedFieldValue { Id = 4, Value = o.UdfText4 });
        }
        if (!string.IsNullOrWhiteSpace(o.UdfText5))
        {
            udfValues.Add(new TextUserDefinedFieldValue { Id = 5, Value = o.UdfText5 });
        }

        // Dates are parsed with DateTime.TryParse using the current culture; a value that fails to
        // parse is dropped silently, and no validation message is added here.
        if (!string.IsNullOrWhiteSpace(o.UdfDate1) && DateTime.TryParse(o.UdfDate1, out var date1))
        {
            udfValues.Add(new DateUserDefinedFieldValue { Id = 6, Value = date1 });
        }
        if (!string.IsNullOrWhiteSpace(o.UdfDate2) && DateTime.TryParse(o.UdfDate2, out var date2))
        {
            udfValues.Add(new DateUserDefinedFieldValue { Id = 7, Value = date2 });
        }
        // List fields are nullable; any value present is stored, with no range check here.
        if (o.UdfList1.HasValue)
        {
            udfValues.Add(new ListUserDefinedFieldValue { Id = 8, Value = o.UdfList1.Value });
        }
        if (o.UdfList2.HasValue)
        {
            udfValues.Add(new ListUserDefinedFieldValue { Id = 9, Value = o.UdfList2.Value });
        }
        if (o.UdfList3.HasValue)
        {
            udfValues.Add(new ListUserDefinedFieldValue { Id = 10, Value = o.UdfList3.Value });
        }
        if (o.UdfList4.HasValue)
        {
            udfValues.Add(new ListUserDefinedFieldValue { Id = 11, Value = o.UdfList4.Value });
        }
        if (o.UdfList5.HasValue)
        {
            udfValues.Add(new ListUserDefinedFieldValue { Id = 12, Value = o.UdfList5.Value });
        }

        // When no UDF value was found, org.Udf is left unassigned instead of being set to an empty
        // list.
        if (udfValues.Count > 0)
        {
            org.Udf = udfValues;
        }
    }

    #endregion
}
