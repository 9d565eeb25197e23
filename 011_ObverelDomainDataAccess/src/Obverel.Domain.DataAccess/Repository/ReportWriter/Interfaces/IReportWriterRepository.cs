using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.Reports;
using Obverel.Domain.Models;
using Obverel.Domain.Models.ReportWriter;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.DataAccess.Repository.ReportWriter.Interfaces;

public interface IReportWriterRepository
{
    /// <summary>
    /// Gets a list of users/groups the report is shared with
    /// </summary>
    /// <param name="reportId"></param>
    /// <returns>list of ReportWriterSharedWith</returns>
    Task<IEnumerable<ReportWriterSharedWith>> GetReportSharedWith(int reportId);

    /// <summary>
    /// Gets the report creator by ReportId
    /// </summary>
    /// <param name="reportId"></param>
    /// <returns>creator's userId</returns>
    Task<string> GetReportCreatedByUserId(int reportId);

    /// <summary>
    /// Get the created by user id from a query
    /// </summary>
    /// <param name="reportId"></param>
    /// <returns>The user id of the query created</returns>
    Task<string> GetQueryCreatedByUserId(int reportId);

    /// <summary>
    /// Get a combo of the query field filter conditions
    /// </summary>
    /// <param name="viewId"></param>
    /// <param name="fieldId"></param>
    /// <returns>ComboOption</returns>
    Task<IEnumerable<QueryFieldFilterConditionsCombo>> GetQueryFieldFilterConditionsComboAsync(int viewId, int? fieldId);

    /// <summary>
    /// Get combo of Query's views
    /// </summary>
    /// <returns>A combo of a query's view</returns>
    Task<IEnumerable<ComboOption<int, string>>> GetQueryViewsComboAsync(bool userCanAdministrate, bool userCanManageSurveys);

    /// <summary>
    /// Get the report's available formats for a a fieldtype
    /// </summary>
    /// <param name="fieldType"></param>
    /// <returns>combo of formats</returns>
    Task<IEnumerable<ComboOption<int, string>>> GetFormatComboOptions(string fieldType);

    /// <summary>
    /// Get combo of Query's fields based on viewid
    /// </summary>
    /// <param name="viewId"></param>
    /// <param name="delimitedSelectedValues"></param>
    /// <returns>combine of query fields</returns>
    Task<IEnumerable<SelectableComboOption<int, string>>> GetQueryFieldsComboAsync(int viewId, string delimitedSelectedValues, bool userCanViewPrivateUdfs);

    /// <summary>
    /// Gets a page of reports matching the filter.
    /// </summary>
    /// <param name="filter"></param>
    /// <returns>A page of reports</returns>
    Task<Paged<Report>> GetReports(ReportFilter filter);

    /// <summary>
    /// Get the report's fields formatting based on the delimited string.
    /// </summary>
    /// <param name="delimitedSelectedValues"></param>
    /// <returns>format of selected report fields</returns>
    Task<IEnumerable<ReportWriterFormat>> GetReportFieldFormats(string delimitedSelectedValues);

    /// <summary>
    /// Updates a user defined field's display name
    /// </summary>
    /// <param name="userDefinedIid">The UserDefinedIid to find the query to update</param>
    /// <param name="displayName">The display name (column name) to change</param>
    Task UpdateIssueUserDefinedDisplayName(int userDefinedIid, string displayName);

    /// <summary>
    /// Converts all saved reports with the defined UDF from single to multi select.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task ConvertExistingReportWriterDataFromSingleToMultiSelectUdf(int id);

    /// <summary>
    /// Creates new report writer records for the particular UDF - seen as multi-select - after UDF is converted from single to multi select.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task CreateNewReportWriterDataAfterConversionOfUdfFromSingleToMultiSelect(int id); //id is the UserDefinedFieldIid

    /// <summary>
    /// Checks to see if there is a user defined field in the database with the corresponding ID.
    /// </summary>
    /// <param name="userDefinedFieldIid">UDF ID to check.</param>
    /// <returns>True if the UDF exists. False if it does not.</returns>
    Task<bool> DoesUserDefinedFieldDefinitionExist(int userDefinedFieldIid);

    /// <summary>
    /// Gets the maximum available DataSetRwKeyId in the database.
    /// </summary>
    /// <returns>Integer representing the maximum available dataset rw key id. If the DataSetRwKeyId is null, it returns 0.</returns>
    Task<int> GetMaxUserDefinedFieldDataSetRwKeyId();

    /// <summary>
    /// Adds a user defined field to the report writer data sets. This does not go ahead to add this field to any report or query.
    /// </summary>
    /// <param name="userDefinedFieldIid">The unique identifier of the udf to be added.</param>
    /// <param name="udfType">The type of UDF being added.</param>
    /// <param name="dataSetRwKeyId">The existing maximum DataSetRwKeyId in the database.</param>
    /// <param name="initiatingUserId">The id of the user who initiated this change. To be passed to the stored procedure. This also is controlled by a config setting.</param>
    /// <returns></returns>
    Task CreateDataSetEntryUserDefinedField(int userDefinedFieldIid, UdfType udfType, int dataSetRwKeyId, string initiatingUserId);

    /// <summary>
    /// Deletes a user defined field from report writer, this also includes removal from any report or query.
    /// </summary>
    /// <param name="userDefinedFieldIid">The unique identifier of the UDF to be removed.</param>
    /// <param name="initiatingUserId">The id of the user who initiated this change. To be passed to the stored procedure. This also is controlled by a config setting.</param>
    /// <returns></returns>
    Task DeleteUserDefinedFieldFromDataSetsAndExistingReports(int userDefinedFieldIid, string initiatingUserId);

    /// <summary>
    /// Gets the names  of reports where this UDF is added as a filter.
    /// </summary>
    /// <param name="userDefinedFieldIid">The unique identifier of the UDF to be removed.</param>
    /// <returns>
    ///  A task representing the asynchronous operation. The task result contains an enumerable of report names as strings. If no reports use this as a filter, this will return an empty result.
    /// </returns>
    Task<IEnumerable<string>> GetReportNamesWithUserDefinedFieldAsFilter(int userDefinedFieldIid);
}
