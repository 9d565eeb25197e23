/*
 * Reads and writes name/value rows in the Parameters table, both asynchronously and through
 * blocking versions of the same calls. GetApplicationFeatureState loads every parameter once and
 * copies selected values into ApplicationFeatureState through reflection, guided by a table of
 * property/parameter pairs. It then adds the productivity flag from the decoded license key and
 * looks up the time zone name. Boolean values share one parser that accepts "True"/"False" and
 * "1". Parameters are keyed by the enum member name of Globals.ApplicationParameter, so the writes
 * and the typed reads use the same key text.
 */
using System.Data;
using Dapper;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.LicenseKey.Reader;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
/// Reads and writes the application parameters (the [Parameters] table) and the site styles ([SiteStyles]).
/// <see cref="CachedParametersRepository"/> caches what it reads.
/// </summary>
public class ParametersRepository : DapperRepository, IParametersRepository
{
    private const string _sqlToQueryParameterValue = "SELECT [ParameterValue] FROM [Parameters] WHERE [Parameter] = @Parameter";
    private const string _sqlToQueryAllParameters = "SELECT [Parameter] AS [Name], [ParameterValue] AS [Value], [ModifiedBy] FROM [Parameters]";
    /// <summary>
    /// An upsert: it updates the row when the name exists and inserts it otherwise, always
    /// recording ModifiedBy.
    /// </summary>
    private const string _sqlToSetParameter = @"
            IF EXISTS (SELECT 1 FROM [Parameters] WHERE [Parameter] = @Parameter)
                UPDATE [Parameters] SET [ParameterValue] = @Value, [ModifiedBy] = @ModifiedBy WHERE [Parameter] = @Parameter
            ELSE
                INSERT INTO [Parameters] ([Parameter], [ParameterValue], [ModifiedBy]) VALUES (@Parameter, @Value, @ModifiedBy)";
    /// <summary>
    /// The % wildcards are added in SQL around the bound value, so a % or _ inside nameContaining
    /// also acts as a LIKE wildcard.
    /// </summary>
    private const string _sqlToQueryNamesContaining =
        "SELECT [Parameter] FROM [Parameters] WHERE [Parameter] LIKE '%' + @NameContaining + '%' AND [ParameterValue] = @ValueEqualTo";
    /// <summary>
    /// Global rows (Owner NULL) come first and owner rows after, so in GetStyles an owner's value
    /// for a tag overwrites the global one. With a null owner, only global rows match, since = NULL
    /// is never true.
    /// </summary>
    private const string _sqlToQueryStyles = @"
            SELECT [s].[Tag], [s].[Value] FROM [SiteStyles] [s]
            WHERE [s].[Owner] IS NULL OR [s].[Owner] = @Owner
            ORDER BY CASE WHEN [s].[Owner] IS NULL THEN 0 ELSE 1 END";
    private const string _sqlToQueryTimeZoneName = "SELECT [TimeZone] FROM [TimeZones] WHERE [TimeZoneId] = @TimeZoneId";
    /// <summary>
    /// A static readonly field rather than a const, because the agent user type is put into the
    /// text as a number. Inactive users, system users and one fixed support account are not
    /// counted.
    /// </summary>
    private static readonly string _sqlToCountActiveAgents =
        $"SELECT COUNT([UserNbr]) FROM [Users] WHERE [UserTypeID] = {(int)UserType.Agent} AND [Inactive] = 0 AND [RecordType] = 'User' AND LEN(COALESCE([SystemUser], '')) = 0 AND [UserID] <> 'Obverel~Support'";

    /// <summary>
    /// The feature state's properties and the parameters that hold them.
    /// </summary>
    private static readonly (string Property, string Parameter)[] _featureStateParameters =
    {
        (nameof(ApplicationFeatureState.IsActiveDirectoryEnabled), "UseActiveDirectory"),
        (nameof(ApplicationFeatureState.IsKnowledgeBaseEnabled), nameof(Globals.ApplicationParameter.EnableKnowledge)),
        (nameof(ApplicationFeatureState.IsProjectsEnabled), nameof(Globals.ApplicationParameter.EnableProjects)),
        (nameof(ApplicationFeatureState.IsNextActionEnabled), nameof(Globals.ApplicationParameter.SOFTWARE_USE_NEXT_ACTION_BY)),
        (nameof(ApplicationFeatureState.IsSlaEnabled), nameof(Globals.ApplicationParameter.UseServiceLevelAgreements)),
        (nameof(ApplicationFeatureState.IsTasksEnabled), nameof(Globals.ApplicationParameter.TasksEnabled)),
        (nameof(ApplicationFeatureState.IsDepartmentsEnabled), nameof(Globals.ApplicationParameter.UseDepartments)),
        (nameof(ApplicationFeatureState.IsLocationsEnabled), nameof(Globals.ApplicationParameter.UseLocations)),
        (nameof(ApplicationFeatureState.IsOutgoingEmailEnabled), "UseEmail"),
        (nameof(ApplicationFeatureState.IsIncomingEmailEnabled), "ProcessIncomingEmail"),
        (nameof(ApplicationFeatureState.IsProfileNotificationsEnabled), nameof(Globals.ApplicationParameter.EmailWhenUserProfileIsChanged)),
        (nameof(ApplicationFeatureState.IsCsrfEnabled), nameof(Globals.ApplicationParameter.IssPrevCsrfSFEnabled)),
        (nameof(ApplicationFeatureState.IsSelfServicePasswordResetEnabled), "AllowUserPasswordReset"),
        (nameof(ApplicationFeatureState.ListSize), nameof(Globals.ApplicationParameter.MaximumListItemsToDisplay)),
        (nameof(ApplicationFeatureState.PageListSize), "ASListSize"),
        (nameof(ApplicationFeatureState.SystemTimeZone), "TimeZoneId"),
        (nameof(ApplicationFeatureState.SystemShouldHonorDaylightSavingsTime), "TimeZoneDlt"),
        (nameof(ApplicationFeatureState.DateFormat), "DateFormat"),
        (nameof(ApplicationFeatureState.IsDeleteAllowedForPermittedUsers), nameof(Globals.ApplicationParameter.SystemDeleteAbility)),
        (nameof(ApplicationFeatureState.UseAutomaticLicenseUpdate), nameof(Globals.ApplicationParameter.AutomaticLicenseUpdate)),
        (nameof(ApplicationFeatureState.UseCheckForNewReleases), nameof(Globals.ApplicationParameter.UseCheckForNewReleases)),
        (nameof(ApplicationFeatureState.IsAttachmentsEnabled), nameof(Globals.ApplicationParameter.UseAttachments)),
        (nameof(ApplicationFeatureState.AttachmentsMaxSize), nameof(Globals.ApplicationParameter.AttachmentsMaxSize)),
        (nameof(ApplicationFeatureState.IsGlobalIssuesEnabled), "UseGlobalIssues"),
        (nameof(ApplicationFeatureState.IsCausesEnabled), nameof(Globals.ApplicationParameter.UseCauses)),
        (nameof(ApplicationFeatureState.IsClassesEnabled), "UseIssueClasses"),
        (nameof(ApplicationFeatureState.IsSubStatusEnabled), nameof(Globals.ApplicationParameter.SubstatusesEnabled)),
    };

    public ParametersRepository(IDbConnection connection, ILogger<ParametersRepository> logger) : base(connection, logger)
    {
    }

    public async Task<ApplicationFeatureState> GetApplicationFeatureState()
    {
        // Grouping case-insensitively before ToDictionary avoids a duplicate-key exception when
        // two rows differ only in case; the first value of each group wins.
        var values = (await GetAllParameters()).GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().Value, StringComparer.OrdinalIgnoreCase);
        // These string properties start as empty, so they are not null when their parameters are
        // missing.
        var state = new ApplicationFeatureState { DateFormat = string.Empty, SystemTimeZoneName = string.Empty, UserReactivateNotifyUserId = string.Empty };

        foreach (var (property, parameter) in _featureStateParameters)
        {
            // A missing parameter or a null value leaves the property at its default instead of
            // overwriting it.
            if (!values.TryGetValue(parameter, out var value) || value == null)
                continue;
            // The null-forgiving GetProperty is safe here because every name in the table comes
            // from nameof on this type.
            var propertyInfo = typeof(ApplicationFeatureState).GetProperty(property)!;
            // bool goes through ParseBool with false as the default, and int falls back to 0 when
            // parsing fails (for example, ListSize "abc" becomes 0). Any other property type gets
            // the raw string, so it must accept a string.
            if (propertyInfo.PropertyType == typeof(bool))
                propertyInfo.SetValue(state, ParseBool(value, false));
            else if (propertyInfo.PropertyType == typeof(int))
                propertyInfo.SetValue(state, int.TryParse(value, out var number) ? number : 0);
            else
                propertyInfo.SetValue(state, value);
        }

        // A missing or undecodable license key turns productivity mode off.
        state.IsProductivityMode = LicenseKeyReader.Decode(values.GetValueOrDefault(nameof(Globals.ApplicationParameter.LicenseKey)))?.IsProductivityModelEnabled ?? false;
        // SystemTimeZone must already be filled from the TimeZoneId parameter. An unknown id gives
        // an empty name.
        state.SystemTimeZoneName = await QueryFirstOrDefaultAsync<string>(_sqlToQueryTimeZoneName, new { TimeZoneId = state.SystemTimeZone }) ?? string.Empty;
        return state;
    }

    public async Task<int> GetRemainingAgentLicenseCount()
    {
        // Without a decodable license key, no agents remain.
        var licenseKey = LicenseKeyReader.Decode(await GetParameterValueAsString(Globals.ApplicationParameter.LicenseKey));
        if (licenseKey == null)
            return 0;
        var activeAgents = await ExecuteScalar<int>(_sqlToCountActiveAgents);
        // The result can be negative. For example, 10 licensed agents and 12 active ones give -2.
        return (int)licenseKey.AgentsCount - activeAgents;
    }

    public async Task SetApplicationParameter(Globals.ApplicationParameter parameter, string value, string initiatingUserId)
    {
        await ExecuteNonQuery(_sqlToSetParameter, new { Parameter = parameter.ToString(), Value = value, ModifiedBy = initiatingUserId });
    }

    public async Task<string> GetParameterValueAsString(Globals.ApplicationParameter parameter)
    {
        // Returns null when the parameter row is missing.
        return await QueryFirstOrDefaultAsync<string>(_sqlToQueryParameterValue, new { Parameter = parameter.ToString() });
    }

    public async Task<bool> GetParameterValueAsBool(Globals.ApplicationParameter parameter, bool defaultValue = false)
    {
        return ParseBool(await GetParameterValueAsString(parameter), defaultValue);
    }

    public async Task<DateTime?> GetParameterValueAsDateTime(Globals.ApplicationParameter parameter, DateTime? defaultValue = null)
    {
        // DateTime.TryParse uses the current culture. A null or unparseable value gives
        // defaultValue.
        return DateTime.TryParse(await GetParameterValueAsString(parameter), out var value) ? value : defaultValue;
    }

    public async Task<IEnumerable<ApplicationParameterValue>> GetAllParameters()
    {
        return await ExecuteQuery<ApplicationParameterValue>(_sqlToQueryAllParameters);
    }

    public async Task<IEnumerable<string>> GetNamesContainingWithValuesEqualTo(string nameContaining, string valueEqualTo)
    {
        return await ExecuteQuery<string>(_sqlToQueryNamesContaining, new { NameContaining = nameContaining, ValueEqualTo = valueEqualTo });
    }

    public async Task<Dictionary<string, string>> GetStyles(StyleOwnerType ownerType, string? owner = null)
    {
        var styles = new Dictionary<string, string>();
        // Dapper fills the (tag, value) tuple by column position. A later row with the same tag
        // overwrites an earlier one, so the query's order decides which value wins.
        foreach (var (tag, value) in await ExecuteQuery<(string, string)>(_sqlToQueryStyles, new { Owner = owner }))
            styles[tag] = value;
        return styles;
    }

    public void SetApplicationParameterSync(Globals.ApplicationParameter parameter, string value, string initiatingUserId)
    {
        PerformActionOnOpenConnectionSync(connection =>
            connection.Execute(_sqlToSetParameter, new { Parameter = parameter.ToString(), Value = value, ModifiedBy = initiatingUserId }));
    }

    public string GetParameterValueAsStringSync(Globals.ApplicationParameter parameter, string? defaultValue = null)
    {
        return GetParameterValueAsStringSync(parameter.ToString(), defaultValue);
    }

    public string GetParameterValueAsStringSync(string parameter, string? defaultValue = null)
    {
        // A missing row or a null value returns defaultValue.
        return PerformActionOnOpenConnectionSync(connection =>
            connection.QueryFirstOrDefault<string>(_sqlToQueryParameterValue, new { Parameter = parameter })) ?? defaultValue!;
    }

    public int GetParameterValueAsIntSync(Globals.ApplicationParameter parameter, int defaultValue = 0)
    {
        return int.TryParse(GetParameterValueAsStringSync(parameter), out var value) ? value : defaultValue;
    }

    public bool GetParameterValueAsBoolSync(Globals.ApplicationParameter parameter, bool defaultValue = false)
    {
        return ParseBool(GetParameterValueAsStringSync(parameter), defaultValue);
    }

    public IEnumerable<ApplicationParameterValue> GetAllParametersSync()
    {
        // ToList reads every row inside the action, before the connection helper returns.
        return PerformActionOnOpenConnectionSync(connection => connection.Query<ApplicationParameterValue>(_sqlToQueryAllParameters).ToList());
    }

    /// <summary>
    /// Parameters hold booleans as "True"/"False" or "1"/"0".
    /// </summary>
    private static bool ParseBool(string? value, bool defaultValue)
    {
        // Only blank input gives the default. Otherwise "true"/"FALSE" parse case-insensitively, "
        // 1 " becomes true, and anything else, such as "0" or "yes", becomes false.
        if (string.IsNullOrWhiteSpace(value))
            return defaultValue;
        return bool.TryParse(value, out var result) ? result : value.Trim() == "1";
    }

    private T PerformActionOnOpenConnectionSync<T>(Func<IDbConnection, T> action)
    {
        // Runs the synchronous action through the base class's async PerformActionOnOpenConnection
        // by wrapping its result in a completed task, then blocks until the result is ready.
        return PerformActionOnOpenConnection(connection => Task.FromResult(action(connection))).GetAwaiter().GetResult()!;
    }
}
