/*
 * Declares the lookups behind the report writer: who a report is shared with, query views, fields
 * and grouped fields, filter conditions, format options and field formats, plus a duplicate-name
 * check. Every result comes wrapped in a ServiceLayerResponse. Five of the eight calls identify
 * the caller by a user id string, the name check takes IUserIds instead, and the two format calls
 * take no caller at all.
 */
using Obverel.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.Reports;
using Obverel.Domain.Models.ReportWriter;

namespace Obverel.Domain.Business.ReportWriter.Interfaces
{
    public interface IReportWriterInteractor
    {
        Task<ServiceLayerResponse<IEnumerable<ReportWriterSharedWith>>> GetReportSharedWith(int reportId,
            string initiatingUserId);

        Task<ServiceLayerResponse<IEnumerable<QueryFieldFilterConditionsCombo>>>
            GetQueryFieldFilterConditionsComboValues(int viewId, int? fieldId, string initiatingUserId);

        Task<ServiceLayerResponse<IEnumerable<ComboOption<int, string>>>> GetQueryViewsComboValues(string initiatingUserId);

        Task<ServiceLayerResponse<IEnumerable<ComboOption<int, string>>>> GetFormatComboOptions(string fieldType);

        /// <summary>
        /// The current selection arrives as one delimited string, and the options come back as
        /// SelectableComboOption values.
        /// </summary>
        Task<ServiceLayerResponse<IEnumerable<SelectableComboOption<int, string>>>>
            GetQueryFieldsComboValues(int viewId, string delimitedSelectedValues, string initiatingUserId);

        Task<ServiceLayerResponse<IEnumerable<SelectableComboOption<int, string>>>> GetGroupedFieldsComboValues(
            int viewId,
            string delimitedSelectedValues, 
            string delimitedSelectedGroupValues, 
            string initiatingUserId);

        /// <summary>
        /// reportId is nullable, so the name check can be asked without any report id.
        /// </summary>
        Task<ServiceLayerResponse<bool>> DoesOtherReportExistWithSameName(string name, int? reportId, IUserIds initiatingUser);

        Task<ServiceLayerResponse<IEnumerable<ReportWriterFormat>>> GetReportFieldFormats(string delimitedSelectedFields);
    }
}
