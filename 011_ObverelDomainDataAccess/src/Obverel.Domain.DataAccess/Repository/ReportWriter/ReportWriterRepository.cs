/*
 * Serves the Report Writer screens with SQL over the rw tables, executed through the base class
 * helpers. The dropdown queries return ComboOption rows, and where a comma-separated list of
 * selected field ids is given they mark those ids through a shared STRING_SPLIT fragment. Saved
 * reports are paged with SqlKata and decoded row by row. Data set entries for user-defined fields
 * are created, converted and removed by stored procedures.
 */
using System.Data;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.Reports;
using Obverel.Domain.DataAccess.Repository.ReportWriter.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.ReportWriter;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.ReportWriter;

/// <summary>
/// Report Writer: saved reports (rwReport) over saved queries (rwQuery), the data sets (views, rwView) with their
/// fields (rwField), filter conditions (rwCondition) and formats (rwFormat), and the data set entries of user-defined fields.
/// </summary>
public class ReportWriterRepository : DapperRepository, IReportWriterRepository
{
    /// <summary>
    /// Splits the comma list into ints. TRY_CAST turns non-numeric entries into NULL, which never
    /// match IN, so "3,7,x" selects fields 3 and 7.
    /// </summary>
    private const string _selectedIdsSql = "SELECT TRY_CAST(value AS INT) FROM STRING_SPLIT(@delimitedSelectedValues, ',')";

    public ReportWriterRepository(IDbConnection connection, ILogger<ReportWriterRepository> logger)
        : base(connection, logger)
    {
    }

    public Task<IEnumerable<ReportWriterSharedWith>> GetReportSharedWith(int reportId)
    {
        // A share without user or group is the share with everyone.
        const string sql = @"
            SELECT s.UserOrGroupID AS UserOrGroupId, COALESCE(u.DisplayName, '--Everyone--') AS DisplayName
                FROM rwReportShare s
                    LEFT OUTER JOIN Users u ON u.UserID = s.UserOrGroupID
                WHERE s.rwReportID = @reportId";
        return ExecuteQuery<ReportWriterSharedWith>(sql, new { reportId });
    }

    public Task<string> GetReportCreatedByUserId(int reportId)
    {
        return ExecuteScalar<string>("SELECT rwReportCreatedBy FROM rwReport WHERE rwReportID = @reportId", new { reportId });
    }

    public Task<string> GetQueryCreatedByUserId(int reportId)
    {
        return ExecuteScalar<string>("SELECT rwQueryCreatedBy FROM rwQuery WHERE rwQueryID = @queryId", new { queryId = reportId });
    }

    public Task<IEnumerable<QueryFieldFilterConditionsCombo>> GetQueryFieldFilterConditionsComboAsync(int viewId, int? fieldId)
    {
        // Each field is joined to every condition for its field type, giving one row per field and
        // condition pair. A null fieldId returns every field of the view.
        const string sql = @"
            SELECT f.rwColumnName AS FieldName, f.rwFieldID AS FieldValue, f.rwFieldType AS FieldType,
                    c.rwConditionName AS ConditionName, c.rwConditionID AS ConditionValue, c.rwConditionOperand AS ConditionOperand,
                    c.rwRelatedConditionID AS RelatedConditionId
                FROM rwField f
                    INNER JOIN rwCondition c ON c.rwFieldType = f.rwFieldType
                WHERE f.rwViewID = @viewId AND (@fieldId IS NULL OR f.rwFieldID = @fieldId)
                ORDER BY f.rwColumnName, c.rwConditionID";
        return ExecuteQuery<QueryFieldFilterConditionsCombo>(sql, new { viewId, fieldId });
    }

    public Task<IEnumerable<ComboOption<int, string>>> GetQueryViewsComboAsync(bool userCanAdministrate, bool userCanManageSurveys)
    {
        // Admin-only views appear only for administrators, and survey views only for users who can
        // manage surveys.
        const string sql = @"
            SELECT rwViewID AS ComboId, rwViewName AS ComboValue
                FROM rwView
                WHERE (rwViewAdminOnly = 0 OR @userCanAdministrate = 1)
                    AND (rwViewSurvey = 0 OR @userCanManageSurveys = 1)
                ORDER BY rwViewName";
        return ExecuteQuery<ComboOption<int, string>>(sql, new { userCanAdministrate, userCanManageSurveys });
    }

    public Task<IEnumerable<ComboOption<int, string>>> GetFormatComboOptions(string fieldType)
    {
        const string sql = @"
            SELECT rwFormatID AS ComboId, rwFormatName AS ComboValue
                FROM rwFormat
                WHERE rwFieldType = @fieldType
                ORDER BY rwFormatID";
        return ExecuteQuery<ComboOption<int, string>>(sql, new { fieldType });
    }

    public Task<IEnumerable<SelectableComboOption<int, string>>> GetQueryFieldsComboAsync(int viewId, string delimitedSelectedValues, bool userCanViewPrivateUdfs)
    {
        // Fields linked to a private UDF are hidden unless the user may see them. Fields with no
        // UDF row count as not private because of the COALESCE.
        var sql = $@"
            SELECT f.rwFieldID AS ComboId, f.rwColumnName AS ComboValue,
                    CAST(CASE WHEN f.rwFieldID IN ({_selectedIdsSql}) THEN 1 ELSE 0 END AS BIT) AS IsSelected
                FROM rwField f
                    LEFT OUTER JOIN UDFields ud ON ud.UDFieldsID = f.UDFieldsID
                WHERE f.rwViewID = @viewId AND (@userCanViewPrivateUdfs = 1 OR COALESCE(ud.Private, 0) = 0)
                ORDER BY f.rwColumnName";
        return ExecuteQuery<SelectableComboOption<int, string>>(sql, new { viewId, delimitedSelectedValues, userCanViewPrivateUdfs });
    }

    public async Task<Paged<Report>> GetReports(ReportFilter filter)
    {
        // Maps each sort option to an alias in the select below, so sorting uses the output names.
        var sortMappings = new Dictionary<ReportSortOption, string>
        {
            { ReportSortOption.ReportId, "ReportId" },
            { ReportSortOption.QueryId, "QueryId" },
            { ReportSortOption.Name, "Name" },
            { ReportSortOption.Title, "Title" },
            { ReportSortOption.Description, "Description" },
            { ReportSortOption.IsShared, "IsShared" },
            { ReportSortOption.ShouldSuppressDetails, "ShouldSuppressDetails" },
            { ReportSortOption.CreatedBy, "CreatedBy" },
            { ReportSortOption.CreatedDate, "CreatedDate" },
            { ReportSortOption.ModifiedBy, "ModifiedBy" },
            { ReportSortOption.ModifiedDate, "ModifiedDate" }
        };

        // The r.{...} form expands into several aliased columns from r, and the aliases match the
        // Report property names.
        var query = new Query("rwReport AS r")
            .Select("r.{rwReportID AS ReportId, rwQueryID AS QueryId, rwReportName AS Name, rwReportTitle AS Title, rwReportDesc AS Description}")
            .Select("r.{rwReportShared AS IsShared, rwReportSuppressDetails AS ShouldSuppressDetails, rwReportCreatedBy AS CreatedBy}")
            .Select("r.{rwReportCreatedDate AS CreatedDate, rwReportModifiedBy AS ModifiedBy, rwReportModifiedDate AS ModifiedDate}")
            .AddFilters(filter)
            .AddPaging(filter, sortMappings);

        // PagedReport carries TotalItems for the helper, and ReportDecodeTransform decodes each
        // row.
        return await _connection.QueryPagedResourceAsync<PagedReport, Report>(Compile(query), ReportDecodeTransform);
    }

    public Task<IEnumerable<ReportWriterFormat>> GetReportFieldFormats(string delimitedSelectedValues)
    {
        var sql = $@"
            SELECT rwFieldID AS Id, rwColumnName AS ColumnName, rwFieldName AS FieldName, rwFormatID AS FormatId,
                    rwFieldType AS FieldType, rwSubtotalType AS SubtotalType, rwJustification AS Justification, rwWidth AS Width
                FROM rwField
                WHERE rwFieldID IN ({_selectedIdsSql})";
        return ExecuteQuery<ReportWriterFormat>(sql, new { delimitedSelectedValues });
    }

    public Task UpdateIssueUserDefinedDisplayName(int userDefinedIid, string displayName)
    {
        // Renames every rwField row linked to the UDF, so all data sets show the new name.
        return ExecuteNonQuery("UPDATE rwField SET rwColumnName = @displayName WHERE UDFieldsID = @userDefinedIid", new { userDefinedIid, displayName });
    }

    public Task ConvertExistingReportWriterDataFromSingleToMultiSelectUdf(int id)
    {
        return ExecuteNonQuery(
            "sp_rwUDF_ConvertSingleToMultiSelect",
            new { UDFieldsID = id },
            commandType: CommandType.StoredProcedure);
    }

    public async Task CreateNewReportWriterDataAfterConversionOfUdfFromSingleToMultiSelect(int id)
    {
        // Reads the current highest rwKeyID among UDF fields and passes it to the insert procedure
        // as the data set key.
        var dataSetRwKeyId = await GetMaxUserDefinedFieldDataSetRwKeyId();
        await CreateDataSetEntryUserDefinedField(id, UdfType.MultiSelect, dataSetRwKeyId, null);
    }

    public async Task<bool> DoesUserDefinedFieldDefinitionExist(int userDefinedFieldIid)
    {
        // EXISTS stops at the first match, and the CASE turns the result into a BIT for the bool.
        return await ExecuteScalar<bool>(
            "SELECT CAST(CASE WHEN EXISTS (SELECT 1 FROM rwField WHERE UDFieldsID = @userDefinedFieldIid) THEN 1 ELSE 0 END AS BIT)",
            new { userDefinedFieldIid });
    }

    public async Task<int> GetMaxUserDefinedFieldDataSetRwKeyId()
    {
        // COALESCE returns 0 when no field is linked to a UDF.
        return await ExecuteScalar<int>("SELECT COALESCE(MAX(rwKeyID), 0) FROM rwField WHERE UDFieldsID IS NOT NULL");
    }

    public Task CreateDataSetEntryUserDefinedField(int userDefinedFieldIid, UdfType udfType, int dataSetRwKeyId, string initiatingUserId)
    {
        return ExecuteNonQuery(
            "sp_rwDataSetUDF_Ins",
            new { UDFieldsID = userDefinedFieldIid, UDFType = (int)udfType, DataSetRwKeyID = dataSetRwKeyId, InitiatingUserID = initiatingUserId },
            commandType: CommandType.StoredProcedure);
    }

    public Task DeleteUserDefinedFieldFromDataSetsAndExistingReports(int userDefinedFieldIid, string initiatingUserId)
    {
        return ExecuteNonQuery(
            "sp_rwDataSetUDF_Del",
            new { UDFieldsID = userDefinedFieldIid, InitiatingUserID = initiatingUserId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<IEnumerable<string>> GetReportNamesWithUserDefinedFieldAsFilter(int userDefinedFieldIid)
    {
        const string sql = @"
            SELECT DISTINCT r.rwReportName
                FROM rwReport r
                    INNER JOIN rwQueryFilter qf ON qf.rwQueryID = r.rwQueryID
                    INNER JOIN rwField f ON f.rwFieldID = qf.rwFieldID
                WHERE f.UDFieldsID = @userDefinedFieldIid";
        var names = await ExecuteQuery<string>(sql, new { userDefinedFieldIid });
        return names.Select(LegacyEncoding.StringAsDoubledApostropheHtml.Decode).ToList();
    }

    /// <summary>
    /// A row with ReportId 0 produces null. Other rows have their name, title and description
    /// decoded.
    /// </summary>
    private static Report ReportDecodeTransform(PagedReport report)
    {
        if (report.ReportId == 0)
            return null;

        report.Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(report.Name);
        report.Title = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(report.Title);
        report.Description = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(report.Description);
        return report;
    }

    /// <summary>
    /// Adds the TotalItems column that IPagedSql exposes to Report rows.
    /// </summary>
    private class PagedReport : Report, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
