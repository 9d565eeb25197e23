/*
 * Builds the issue form configuration for one issue type. After a claims check, it loads the
 * feature flags, the issue type, the form assigned to that type and the UDF definitions. It then
 * splits the form's fields into standard fields, named through the IssueFormFields enum, and
 * user-defined fields. Each helper that fails records its own info on the shared
 * ServiceLayerResponse and returns null, so the public method only has to react to null. Any
 * exception thrown along the way is logged and becomes an Error info.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.IssueForm.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.IssueForm;

/// <summary>
/// Holds no mutable state beyond the injected services, so each call builds its result from fresh
/// repository queries.
/// </summary>
public class IssueFormConfigurationInteractor : IIssueFormConfigurationInteractor
{
    private readonly ILogger<IssueFormConfigurationInteractor> _logger;
    private readonly ICustomScreenRepository _customScreenRepository;
    private readonly IIssueRepository _issueRepository;
    private readonly IIssueTypeRepository _issueTypeRepository;
    private readonly IParametersRepository _parametersRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;

    public IssueFormConfigurationInteractor(
        ILogger<IssueFormConfigurationInteractor> logger,
        ICustomScreenRepository customScreenRepository,
        IIssueRepository issueRepository,
        IIssueTypeRepository issueTypeRepository,
        IParametersRepository parametersRepository,
        IClaimsAuthorizer claimsAuthorizer)
    {
        _logger = logger;
        _customScreenRepository = customScreenRepository;
        _issueRepository = issueRepository;
        _issueTypeRepository = issueTypeRepository;
        _parametersRepository = parametersRepository;
        _claimsAuthorizer = claimsAuthorizer;
    }

    public async Task<ServiceLayerResponse<IssueFormConfiguration>> GetIssueFormConfiguration(int issueTypeIid, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<IssueFormConfiguration>();

        try
        {
            // Authorization runs first, so a caller without the claim never triggers any
            // repository query.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewIssueFormConfiguration, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to view issue form configuration.");
            }

            // On null, GetCommonData has already added a specific ValidationError or NotFound
            // info, so the response then carries that info plus the NotFound added below.
            var commonData = await GetCommonData(issueTypeIid, response);

            if (commonData == null)
            {
                return response.AddInfo<NotFound>("No form configuration found");
            }

            // Format Form Information
            var formInfo = FormatIssueFormInformation(commonData.IssueForm, commonData.UdfDefinitions, commonData.FeatureState);

            var formConfiguration = new IssueFormConfiguration
            {
                IssueTypeIid = issueTypeIid,
                IssueTypeName = commonData.IssueType.Name,
                FormInfo = formInfo
            };

            return response.SetData(formConfiguration);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving form data for issue type {IssueTypeIid}", issueTypeIid);
            return response.AddInfo<Error>("Error retrieving form data");
        }
    }

    /// <summary>
    /// Checks run in order and stop at the first failure, each adding its info before returning
    /// null. Feature state is read before the issue type lookup, so it is fetched even when the
    /// type turns out to be missing.
    /// </summary>
    private async Task<CommonTemplateData?> GetCommonData(
        int issueTypeIid, 
        ServiceLayerResponse response)
    {
        // Rejects zero and negative ids before any query is made.
        if (issueTypeIid <= 0)
        {
            response.AddInfo<ValidationError>("Issue Type Iid must be greater than 0.");
            return null;
        }

        var featureState = await _parametersRepository.GetApplicationFeatureState();

        // 1. Get Issue Type
        var issueTypeFilter = new IssueTypeRootFilter
        {
            Filter = new IssueTypeFilter
            {
                Iid = issueTypeIid
            }
        };

        var issueTypeQuery = await _issueTypeRepository.Search(issueTypeFilter);
        // The null-conditionals cover a null result or null Items, and the first match is taken.
        var issueType = issueTypeQuery?.Items?.FirstOrDefault();

        if (issueType == null)
        {
            response.AddInfo<NotFound>("Issue type not found.");
            return null;
        }

        // 2. Get the Issue Form assigned to the Issue Type
        var issueForm = await GetIssueForm(issueTypeIid);

        if (issueForm == null)
        {
            response.AddInfo<ValidationError>("No form found for the specified issue type.");
            return null;
        }

        // Uses a default, empty filter rather than one scoped to the issue type. A null result is
        // replaced with an empty list further down.
        var udfDefinitions = await _issueRepository.SearchUdfDefinitions(new AdvancedUdfDefinitionFilter());

        return new CommonTemplateData
        {
            IssueType = issueType,
            IssueForm = issueForm,
            UdfDefinitions = udfDefinitions ?? new List<UdfDefinition>(),
            FeatureState = featureState
        };
    }

    /// <summary>
    /// Retrieves the Issue Form assigned to the Issue Type.
    /// </summary>
    private async Task<ViewIssueForm?> GetIssueForm(int issueTypeIid)
    {
        // A value of zero or less means no form is assigned. The null returned here is reported by
        // the caller as a ValidationError.
        var customScreenIid = await _customScreenRepository.GetIssueFormIidForIssueType(issueTypeIid);

        if (customScreenIid <= 0) return null;

        // Get the custom screen details
        var customScreenFilter = new AdvancedIssueFormRootFilter
        {
            Filter = new AdvancedIssueFormFilter { Id = customScreenIid }
        };

        var customScreenQuery = await _customScreenRepository.Search(customScreenFilter);

        return customScreenQuery?.Items?.FirstOrDefault();
    }

    private static IssueFormInfo FormatIssueFormInformation(
        ViewIssueForm issueForm,
        IEnumerable<UdfDefinition> udfDefinitions,
        ApplicationFeatureState featureState)
    {
        // ToDictionary throws on a duplicate Id. Such an exception reaches the catch in
        // GetIssueFormConfiguration and becomes an Error info.
        var udfDefinitionDict = udfDefinitions?.ToDictionary(u => u.Id, u => u) ?? new Dictionary<int, UdfDefinition>();

        // Disabled subtypes are filtered only after both standard lists are built, so they are
        // removed from the allowed and the required lists alike.
        var (allowedStandardFields, requiredStandardFields) = ProcessStandardFields(issueForm);

        FilterDisabledSubtypes(allowedStandardFields, requiredStandardFields, featureState);

        var (allowedUdfIds, requiredUdfIds, udfFields) = ProcessUdfFields(issueForm, udfDefinitionDict);

        return new IssueFormInfo
        {
            AllowedStandardFields = allowedStandardFields,
            RequiredStandardFields = requiredStandardFields,
            AllowedUdfIds = allowedUdfIds,
            RequiredUdfIds = requiredUdfIds,
            UdfFields = udfFields
        };
    }

    private static (List<string> allowedStandardFields, List<string> requiredStandardFields) ProcessStandardFields(ViewIssueForm issueForm)
    {
        var allowedStandardFields = new List<string>();
        var requiredStandardFields = new List<string>();

        if (issueForm.Fields == null || !issueForm.Fields.Any())
        {
            return (allowedStandardFields, requiredStandardFields);
        }

        // A field counts as a UDF only when UDFId has a value greater than 0. The false group
        // therefore also holds fields whose UDFId is null, 0 or negative. If that group is absent,
        // TryGetValue leaves standardFields null.
        issueForm.Fields
            .GroupBy(field => field.UDFId.HasValue && field.UDFId > 0)
            .ToDictionary(g => g.Key, g => g.ToList())
            .TryGetValue(false, out var standardFields);

        if (standardFields == null || !standardFields.Any())
        {
            return (allowedStandardFields, requiredStandardFields);
        }

        foreach (var field in standardFields)
        {
            // Ids that are not declared in IssueFormFields map to an empty name and are skipped,
            // so they appear in neither list.
            var fieldName = GetFieldNameById(field.FieldId);

            if (string.IsNullOrEmpty(fieldName)) continue;

            allowedStandardFields.Add(fieldName);

            // A name is added to the required list only after it is added to the allowed list, so
            // required stays a subset of allowed.
            if (field.Required)
            {
                requiredStandardFields.Add(fieldName);
            }
        }

        return (allowedStandardFields, requiredStandardFields);
    }

    private static void FilterDisabledSubtypes(
        List<string> allowedStandardFields,
        List<string> requiredStandardFields,
        ApplicationFeatureState featureState)
    {
        // Matching is done on the names produced by GetFieldNameById. For example, with
        // IsSubTypes2Enabled false, a "SubType2" entry is removed from both lists.
        var disabledSubtypeFields = GetDisabledSubtypeFields(featureState);

        allowedStandardFields.RemoveAll(field => disabledSubtypeFields.Contains(field));
        requiredStandardFields.RemoveAll(field => disabledSubtypeFields.Contains(field));
    }

    /// <summary>
    /// Each flag that is false adds one name. With all four flags on, the list is empty and
    /// FilterDisabledSubtypes removes nothing.
    /// </summary>
    private static List<string> GetDisabledSubtypeFields(ApplicationFeatureState featureState)
    {
        var disabledSubtypeFields = new List<string>();

        if (!featureState.IsSubTypes1Enabled)
        {
            disabledSubtypeFields.Add("SubType1");
        }

        if (!featureState.IsSubTypes2Enabled)
        {
            disabledSubtypeFields.Add("SubType2");
        }

        if (!featureState.IsSubTypes3Enabled)
        {
            disabledSubtypeFields.Add("SubType3");
        }

        if (!featureState.IsSubTypes4Enabled)
        {
            disabledSubtypeFields.Add("SubType4");
        }

        return disabledSubtypeFields;
    }

    private static (List<int> allowedUdfIds, List<int> requiredUdfIds, List<UdfFieldInfo> udfFields) ProcessUdfFields(
        ViewIssueForm issueForm,
        Dictionary<int, UdfDefinition> udfDefinitionDict)
    {
        var allowedUdfIds = new List<int>();
        var requiredUdfIds = new List<int>();
        var udfFields = new List<UdfFieldInfo>();

        if (issueForm.Fields == null || !issueForm.Fields.Any())
        {
            return (allowedUdfIds, requiredUdfIds, udfFields);
        }

        // Uses the same grouping key as ProcessStandardFields, here taking the true group: fields
        // whose UDFId is greater than 0.
        issueForm.Fields
            .GroupBy(field => field.UDFId.HasValue && field.UDFId > 0)
            .ToDictionary(g => g.Key, g => g.ToList())
            .TryGetValue(true, out var udfFormFields);

        if (udfFormFields == null || !udfFormFields.Any())
        {
            return (allowedUdfIds, requiredUdfIds, udfFields);
        }

        foreach (var field in udfFormFields.Where(f => f.UDFId.HasValue))
        {
            var udfId = field.UDFId.GetValueOrDefault();

            // Ids are recorded whether or not a definition exists for them.
            allowedUdfIds.Add(udfId);

            if (field.Required)
            {
                requiredUdfIds.Add(udfId);
            }

            // Only ids with a known definition get a UdfFieldInfo. For example, if the form has
            // UDFs 5 and 9 but only 5 is defined, allowedUdfIds is [5, 9] while udfFields holds a
            // single entry.
            if (udfDefinitionDict.TryGetValue(udfId, out var udfDefinition))
            {
                udfFields.Add(new UdfFieldInfo
                {
                    UdfId = udfId,
                    Name = udfDefinition.DisplayName,
                    Required = field.Required,
                    FieldType = udfDefinition.Type.ToString()
                });
            }
        }

        return (allowedUdfIds, requiredUdfIds, udfFields);
    }

    private static string GetFieldNameById(int fieldId)
    {
        // Checks that the numeric value is a declared member of IssueFormFields. The empty string
        // returned otherwise tells ProcessStandardFields to skip the field.
        if (!Enum.IsDefined(typeof(IssueFormFields), fieldId))
        {
            return "";
        }

        // The member's name becomes the field name that the subtype filter later compares against.
        return ((IssueFormFields)fieldId).ToString();
    }
}
