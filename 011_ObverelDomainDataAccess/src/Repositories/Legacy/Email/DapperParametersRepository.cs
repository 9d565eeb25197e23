/*
 * Reads application settings from the key/value Parameters table, one row per parameter name,
 * mostly through the private generic GetParameter. Each lookup goes through the inherited
 * PerformActionOnOpenConnection wrapper. A missing row yields default(TType), which the public
 * getters turn into false, 0 or an empty string, except GetMaxAttachmentSize and
 * GetDisplayNameFormat, which pass null through. Time zone settings and the default class need
 * joins, so they use dedicated SQL constants instead of GetParameter.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.Legacy.Parameters;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.Encoding;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Legacy.Email
{
    public class DapperParametersRepository : DapperRepository, IParametersRepository
    {
        public DapperParametersRepository(IDbConnection connection, ILogger<DapperParametersRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Returns the TimeZoneId and TimeZoneDlt rows as stored, plus a synthetic 'TimeZone' row
        /// built by joining TimeZones on the TimeZoneId value. If that value matches no TimeZones
        /// row, the synthetic row is absent. UNION removes duplicate rows.
        /// </summary>
        private const string _sqlToQueryTimeZoneSettings = @"SELECT Parameter, ParameterValue
    FROM Parameters
    WHERE Parameter IN ('TimeZoneId', 'TimeZoneDlt')
    UNION SELECT 'TimeZone' AS Parameter, tz.TimeZone AS ParameterValue
	    FROM Parameters p
	    INNER JOIN TimeZones tz ON tz.TimeZoneId = p.ParameterValue
	    Where p.Parameter = 'TimeZoneId'
            ";

        public async Task<TimeZoneSettings> GetTimeZoneSettings()
        {
            // Each row maps positionally to a (Parameter, ParameterValue) tuple, and
            // TimeZoneSettings interprets the whole set.
            var parameters = await this.PerformActionOnOpenConnection(connection => connection.QueryAsync<(string, string)>(_sqlToQueryTimeZoneSettings));
            return new TimeZoneSettings(parameters);
        }

        public async Task<bool> IsActiveDirectoryEnabled()
        {
            return (await this.GetParameter<bool?>("UseActiveDirectory")).GetValueOrDefault();
        }

        public async Task<int?> GetMaxAttachmentSize()
        {
            // Stays nullable, so a missing AttachmentsMaxSize row reaches the caller as null
            // rather than 0.
            return await this.GetParameter<int?>("AttachmentsMaxSize");
        }

        public async Task<bool> AreClassesEnabled()
        {
            return (await this.GetParameter<bool?>("UseIssueClasses")).GetValueOrDefault();
        }

        /// <summary>
        /// The IssueClassDefault parameter stores a class name, not an id, so it is matched against
        /// Classes.Class to find classID.
        /// </summary>
        private const string _sqlToQueryDefaultClassId = @"SELECT classID FROM Classes INNER JOIN Parameters
            ON Parameters.Parameter = 'IssueClassDefault' AND Parameters.ParameterValue = Classes.Class";
        public async Task<int> GetDefaultClass()
        {
            // No matching class gives null, which becomes 0. More than one matching class makes
            // QuerySingleOrDefaultAsync throw.
            return (await this.PerformActionOnOpenConnection(connection => connection.QuerySingleOrDefaultAsync<int?>(_sqlToQueryDefaultClassId))).GetValueOrDefault();
        }

        public async Task<bool> IsHtmlEmailEnabled()
        {
            return (await this.GetParameter<bool?>("UseHTMLEmail")).GetValueOrDefault();
        }

        public async Task<string> GetLicenseKeyText()
        {
            // A missing LicenseKey row returns an empty string rather than null.
            return (await this.GetParameter<string>("LicenseKey")) ?? string.Empty;
        }

        public async Task<string> GetIssueLabel()
        {
            var value = await this.GetParameter<string>("LabelIssue");
            // The stored label is HTML-encoded text and is decoded before use. The ?? turns a null
            // decode result into an empty string.
            return LegacyEncoding.StringAsHtml.Decode(value) ?? string.Empty;
        }

        public async Task<bool> IsRichTextEditorEnabled()
        {
            return (await this.GetParameter<bool?>("UseRichEdit")).GetValueOrDefault();
        }

        public async Task<bool> IsIncomingEmailEnabled()
        {
            return (await this.GetParameter<bool?>("ProcessIncomingEmail")).GetValueOrDefault();
        }

        public async Task<bool> IsAttachmentsEnabled()
        {
            return (await this.GetParameter<bool?>("UseAttachments")).GetValueOrDefault();
        }

        public async Task<bool> UseHtmlEmail()
        {
            return (await this.GetParameter<bool?>("UseHtmlEmail")).GetValueOrDefault();
        }

        public async Task<string> GetCustomerId()
        {
            return (await this.GetParameter<string>("CustomerID")) ?? string.Empty;
        }

        public async Task<string> GetApplicationUrl()
        {
            return (await this.GetParameter<string>("ApplicationURL")) ?? string.Empty;
        }

        public async Task<bool> IsOutgoingEmailEnabled()
        {
            return (await this.GetParameter<bool?>("UseEmail")).GetValueOrDefault();
        }

        public async Task<bool> IsSelfServePasswordResetEnabled()
        {
            return (await GetParameter<bool?>("AllowUserPasswordReset")).GetValueOrDefault();
        }

        public async Task<bool> IsUseGlobalIssuesEnabled()
        {
            return (await GetParameter<bool?>("UseGlobalIssues")).GetValueOrDefault();
        }

        public async Task<bool> IsGlobalAddNoteOnChangeEnabled()
        {
            return (await GetParameter<bool?>("GlobalAddNoteOnChange")).GetValueOrDefault();
        }

        public async Task<bool> IsGlobalAssignedToOnChangeEnabled()
        {
            return (await GetParameter<bool?>("GlobalAssignedToOnChange")).GetValueOrDefault();
        }

        public async Task<bool> IsGlobalNextActionOnChangeEnabled()
        {
            return (await GetParameter<bool?>("GlobalNextActionOnChange")).GetValueOrDefault();
        }

        public async Task<bool> IsGlobalPriorityOnChangeEnabled()
        {
            return (await GetParameter<bool?>("GlobalPriorityOnChange")).GetValueOrDefault();
        }

        public async Task<bool> IsGlobalSubstatusOnChangeEnabled()
        {
            return (await GetParameter<bool?>("GlobalSubstatusOnChange")).GetValueOrDefault();
        }

        public async Task<bool> IsGlobalCloseIssueOnChangeEnabled()
        {
            return (await GetParameter<bool?>("GlobalCloseIssueOnChange")).GetValueOrDefault();
        }

        public async Task<int> GetDefaultPriority()
        {
            return (await GetParameter<int?>("DefaultPriority")).GetValueOrDefault();
        }

        /// <summary>
        /// Looks up one parameter by name and lets Dapper map ParameterValue to TType. No row gives
        /// default(TType), for example null for bool? or string. More than one row with the same
        /// name makes QuerySingleOrDefaultAsync throw.
        /// </summary>
        private async Task<TType> GetParameter<TType>(string parameterName)
        {
            return await this.PerformActionOnOpenConnection(connection =>
                connection.QuerySingleOrDefaultAsync<TType>("SELECT ParameterValue FROM Parameters WHERE Parameter = @parameterName", new { parameterName })
            );
        }

        public async Task<string?> GetDisplayNameFormat()
        {
            // The only string getter without a fallback, so callers receive null when
            // DisplayNameFormat is absent.
            return await this.GetParameter<string>("DisplayNameFormat");
        }

        public async Task<bool> AreLocationsEnabled()
        {
            return (await this.GetParameter<bool?>("UseLocations")).GetValueOrDefault();
        }

        public async Task<string> GetDateFormat()
        {
            // Missing DateFormat yields "" so callers can test for emptiness without a null check.
            return (await this.GetParameter<string>("DateFormat")) ?? "";
        }
    }
}
