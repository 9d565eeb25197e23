/*
 * Turns message tokens into pairs of user-defined field id and value.
 * GetUserDefinedFieldsFromTokens first needs a UDF token definition and an edit-permission check
 * to pass. It then loads all field definitions and the configured date format, and matches
 * definitions to tokens by name. Each value goes through MapUdfValue and MapDateValue, and
 * repeated entries for one field are collapsed. Private fields are removed when the submitting
 * user lacks the private-field permission, and a failed check or empty result gives NoValue.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System.Globalization;

namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

public class UdfTokenMapper : IUdfTokenMapper
{
    private readonly IUserDefinedFieldRepository _userDefinedFieldRepository;
    private readonly IParametersRepository _parametersRepository;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly ILogger<TokenMapper> _logger;

    public UdfTokenMapper(
        IUserDefinedFieldRepository userDefinedFieldRepository,
        IParametersRepository parametersRepository,
        IApplicationLicenseInteractor applicationLicenseInteractor,
        ILogger<TokenMapper> logger)
    {
        _userDefinedFieldRepository = userDefinedFieldRepository;
        _parametersRepository = parametersRepository;
        _applicationLicenseInteractor = applicationLicenseInteractor;
        _logger = logger;
    }

    public async Task<Optional<IEnumerable<KeyValuePair<int, string>>>> GetUserDefinedFieldsFromTokens(IEnumerable<Token> tokenCollection, IList<TokenDefinition> tokenDefinitions, string initiatingUserId, string submittingUserId)
    {
        // Short-circuiting skips the permission lookup and both repository calls when no
        // definition has the UDF action.
        if (DoesTokenDefinitionExist(TokenAction.UDF, tokenDefinitions)
            && DoesUserHavePermissionToEditUdfs(submittingUserId, initiatingUserId))
        {
            var allUdfs = await _userDefinedFieldRepository.GetAllUdfs();
            var dateFormat = await _parametersRepository.GetDateFormat();

            // Names are lower-cased on both sides, so "Priority" and "priority" match. Definitions
            // without a UdfId are left out before the join.
            var mappedUdfs = tokenDefinitions
                .Where(mapping => mapping.Action == TokenAction.UDF && mapping.UdfId.HasValue)
                .Join(
                    tokenCollection,
                    mapping => mapping.Name.ToLowerInvariant(),
                    token => token.Name.ToLowerInvariant(),
                    (mapping, token) => new { Id = mapping.UdfId!.Value, token.Value })
                .Select(n => MapUdfValue(allUdfs, n.Id, n.Value, dateFormat))
                .Where(n => n.HasValue)
                .GroupBy(g => new { g!.Value.Type, g!.Value.Id })
                .SelectMany(g =>
                {
                    if(g.Key.Type != UdfDefinition.UDFType.MultiSelect)
                    {
                        return g.Take(1).Select(udf =>
                        {
                            var id = udf.HasValue ? udf.Value.Id : 0;
                            var value = udf.HasValue ? udf.Value.Value : null;
                            // A token with a null value becomes an empty string rather than a null
                            // entry.
                            if (value == null) { value = ""; }
                            return new KeyValuePair<int, string>(id, value);
                        });
                    }
                    return g.Select(udf =>
                    {
                        var id = udf.HasValue ? udf.Value.Id : 0;
                        var value = udf.HasValue ? udf.Value.Value : null;
                        if (value == null) { value = ""; }
                        return new KeyValuePair<int, string>(id, value);
                    });
                })
                .ToList();

            // An empty match list falls through to NoValue instead of returning an empty
            // collection.
            if(mappedUdfs.Any())
            {
                // Without this permission, pairs whose key is the id of a private field are
                // filtered out of the result.
                if (!_applicationLicenseInteractor.DoesUserHavePermission(submittingUserId, LicensingPermissions.UserPermissions.OpenIssuePrivateUDF))
                {
                    var privateUdfIds = allUdfs
                        .Where(udf => udf.IsPrivate)
                        .Select(u => u.Id);

                    return mappedUdfs
                        .Where(t => !privateUdfIds.Contains(t.Key))
                        .ToList();
                }

                return new Optional<IEnumerable<KeyValuePair<int, string>>>(mappedUdfs);
            }
        }

        return Optional<IEnumerable<KeyValuePair<int, string>>>.NoValue;
    }

    private static (int Id, string? Value, UdfDefinition.UDFType? Type)? MapUdfValue(IEnumerable<UdfDefinition> udfs, int udfId, string value, string dateFormat)
    {
        // An id with no matching definition gives a null type, so its value passes through
        // unchanged. SingleOrDefault throws if two definitions share the id.
        var type = udfs.SingleOrDefault(u => u.Id == udfId)?.Type;
        if (type == UdfDefinition.UDFType.Date)
        {
            var mappedTokenValue = MapDateValue(value, dateFormat);
            if (mappedTokenValue != null)
            {
                return (udfId, mappedTokenValue, type);
            }
        }
        else
        {
            return (udfId, value, type);
        }
        // Reached only for a Date field whose value failed both parse attempts.
        return null;
    }

    /// <summary>
    /// Returns the date as yyyy-MM-dd, or null when neither parse succeeds.
    /// </summary>
    private static string? MapDateValue(string udfValue, string dateFormat)
    {
        // The stored format is converted first so that it can be used as a .NET exact-parse
        // pattern with the invariant culture.
        var normalizedDateFormat = dateFormat.FormatToStandardDateSpecification();

        if (DateTime.TryParseExact(udfValue, normalizedDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDateTime))
        {
            return parsedDateTime.ToString("yyyy-MM-dd");
        }

        // The fallback parse uses the current culture's own rules, so it accepts forms the
        // configured format does not.
        if (DateTime.TryParse(udfValue, out var frameworkParsedDateTime))
        {
            return frameworkParsedDateTime.ToString("yyyy-MM-dd");
        }

        return null;
    }

    private bool DoesUserHavePermissionToEditUdfs(string initiatingUserId, string submittingUserId)
    {
        // Passes when both ids are equal, or when the user in the first argument holds the
        // edit-UDF permission.
        return initiatingUserId == submittingUserId || _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId, LicensingPermissions.UserPermissions.OpenIssueEditUDF);
    }

    private bool DoesTokenDefinitionExist(TokenAction action, IEnumerable<TokenDefinition> tokenDefinitions)
    {
        // True when any definition, with or without a UdfId, carries the given action.
        return tokenDefinitions.Any(m => m.Action == action);
    }
}
