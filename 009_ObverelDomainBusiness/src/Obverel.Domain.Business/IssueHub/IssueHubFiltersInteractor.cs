/*
 * Converts a tab's stored issue-hub filters between two shapes: the flat list of IssueHubFilter
 * rows that the filters repository reads and writes, and a single IssueHubIssueFilter object with
 * one property per built-in column plus a UdfFilters map keyed by user-defined field id. Loading
 * runs each stored row through SetIssueHubFilterOnIssueFilter, which uses a column lookup table
 * and reflection for built-in columns, and the tab's column selections to learn each UDF's type.
 * Saving goes the other way through GenerateIssueHubFiltersFromIssueFilter, which emits a row only
 * for values that are actually set. Writes happen only for tabs that IIssueHubTabs reports as
 * custom, and RemoveFiltersFromUnselectedColumns chains a load, a prune to the selected columns
 * and a save.
 */
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.IssueHub;
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.IssueHub
{
    /// <summary>
    /// Holds no per-request state beyond its injected dependencies and a fixed lookup table, so one
    /// instance can serve any number of tabs; every public method takes the tab id explicitly.
    /// </summary>
    public class IssueHubFiltersInteractor : IIssueHubFiltersInteractor
    {
        /// <summary>
        /// Reads and writes the flat per-tab filter rows; the load side returns rows and the save
        /// side receives the rows built by GenerateIssueHubFiltersFromIssueFilter.
        /// </summary>
        private readonly IIssueHubFiltersRepository _issueHubFiltersRepository;
        /// <summary>
        /// Supplies the tab's column selections, which carry both the IsSelected flag used when
        /// pruning and the UdfKeyId that tells the loader how to interpret a UDF row.
        /// </summary>
        private readonly IIssueHubColumnSelectionsRepository _issueHubColumnSelectionsRepository;
        /// <summary>
        /// Only consulted through IsCustomTab, which gates both write paths.
        /// </summary>
        private readonly IIssueHubTabs _issueHubTabs;

        /// <summary>
        /// Maps each built-in column to the IssueHubIssueFilter property that holds its filter and
        /// to the kind of value stored there; it lists 39 columns (28 String, 9 Date, one Integer,
        /// one Double) and the save side in GenerateIssueHubFiltersFromIssueFilter reads the same
        /// 39 properties, so a column added here must also be added there or its filter can be
        /// loaded but never saved again. Each property name must match a public instance property
        /// of IssueHubIssueFilter whose type accepts the value the matching Set method writes.
        /// </summary>
        private readonly IReadOnlyDictionary<IssueHubColumns, FilterColumnInfo> _columnIdToFilterColumnInfoLookup =
            new ReadOnlyDictionary<IssueHubColumns, FilterColumnInfo>(
                new Dictionary<IssueHubColumns, FilterColumnInfo>()
                {
                    { IssueHubColumns.IssueNumber, new FilterColumnInfo("IssueNumber", FilterColumnType.Integer) },
                    { IssueHubColumns.SubmittedDate, new FilterColumnInfo("SubmittedDate", FilterColumnType.Date) },
                    { IssueHubColumns.SubmittedBy, new FilterColumnInfo("SubmittedBy", FilterColumnType.String) },
                    { IssueHubColumns.OrganizationName, new FilterColumnInfo("OrganizationName", FilterColumnType.String) },
                    { IssueHubColumns.LocationName, new FilterColumnInfo("LocationName", FilterColumnType.String) },
                    { IssueHubColumns.AssignedTo, new FilterColumnInfo("AssignedTo", FilterColumnType.String) },
                    { IssueHubColumns.NextActionBy, new FilterColumnInfo("NextActionBy", FilterColumnType.String) },
                    { IssueHubColumns.Subject, new FilterColumnInfo("Subject", FilterColumnType.String) },
                    { IssueHubColumns.Priority, new FilterColumnInfo("Priority", FilterColumnType.String) },
                    { IssueHubColumns.Severity, new FilterColumnInfo("Severity", FilterColumnType.String) },
                    { IssueHubColumns.IssueType, new FilterColumnInfo("IssueType", FilterColumnType.String) },
                    { IssueHubColumns.ActivityDate, new FilterColumnInfo("ActivityDate", FilterColumnType.Date) },
                    { IssueHubColumns.SubStatusName, new FilterColumnInfo("SubStatusName", FilterColumnType.String) },
                    { IssueHubColumns.RequiredByDate, new FilterColumnInfo("RequiredByDate", FilterColumnType.Date) },
                    { IssueHubColumns.AssetName, new FilterColumnInfo("AssetName", FilterColumnType.String) },
                    { IssueHubColumns.Cause, new FilterColumnInfo("Cause", FilterColumnType.String) },
                    { IssueHubColumns.Class, new FilterColumnInfo("Class", FilterColumnType.String) },
                    { IssueHubColumns.EnteredBy, new FilterColumnInfo("EnteredBy", FilterColumnType.String) },
                    { IssueHubColumns.ProjectTitle, new FilterColumnInfo("ProjectTitle", FilterColumnType.String) },
                    { IssueHubColumns.QuickPickName, new FilterColumnInfo("QuickPickName", FilterColumnType.String) },
                    { IssueHubColumns.ResponsibleDepartment, new FilterColumnInfo("ResponsibleDepartment", FilterColumnType.String) },
                    { IssueHubColumns.SubmissionMethod, new FilterColumnInfo("SubmissionMethod", FilterColumnType.String) },
                    { IssueHubColumns.SpecialFunction1, new FilterColumnInfo("SpecialFunction1", FilterColumnType.String) },
                    { IssueHubColumns.SpecialFunction2, new FilterColumnInfo("SpecialFunction2", FilterColumnType.String) },
                    { IssueHubColumns.SpecialFunction3, new FilterColumnInfo("SpecialFunction3", FilterColumnType.String) },
                    { IssueHubColumns.SpecialFunction4, new FilterColumnInfo("SpecialFunction4", FilterColumnType.String) },
                    { IssueHubColumns.SpecialFunction5, new FilterColumnInfo("SpecialFunction5", FilterColumnType.String) },
                    { IssueHubColumns.AssignedDate, new FilterColumnInfo("AssignedDate", FilterColumnType.Date) },
                    { IssueHubColumns.EnteredDate, new FilterColumnInfo("EnteredDate", FilterColumnType.Date) },
                    { IssueHubColumns.EscalateDate, new FilterColumnInfo("EscalateDate", FilterColumnType.Date) },
                    { IssueHubColumns.LaborHours, new FilterColumnInfo("LaborHours", FilterColumnType.Double) },
                    { IssueHubColumns.NextActionDate, new FilterColumnInfo("NextActionDate", FilterColumnType.Date) },
                    { IssueHubColumns.ReopenedBy, new FilterColumnInfo("ReopenedBy", FilterColumnType.String) },
                    { IssueHubColumns.ReopenedDate, new FilterColumnInfo("ReopenedDate", FilterColumnType.Date) },
                    { IssueHubColumns.TargetDate, new FilterColumnInfo("TargetDate", FilterColumnType.Date) },
                    { IssueHubColumns.Subtype1, new FilterColumnInfo("Subtype1", FilterColumnType.String) },
                    { IssueHubColumns.Subtype2, new FilterColumnInfo("Subtype2", FilterColumnType.String) },
                    { IssueHubColumns.Subtype3, new FilterColumnInfo("Subtype3", FilterColumnType.String) },
                    { IssueHubColumns.Subtype4, new FilterColumnInfo("Subtype4", FilterColumnType.String) },
                });

        /// <summary>
        /// Stores the three dependencies as given; no argument checks are made here, so a null
        /// dependency only surfaces when a method first uses it.
        /// </summary>
        public IssueHubFiltersInteractor(
            IIssueHubFiltersRepository issueHubFiltersRepository,
            IIssueHubColumnSelectionsRepository issueHubColumnSelectionsRepository,
            IIssueHubTabs issueHubTabs
        )
        {
            _issueHubFiltersRepository = issueHubFiltersRepository;
            _issueHubColumnSelectionsRepository = issueHubColumnSelectionsRepository;
            _issueHubTabs = issueHubTabs;
        }

        /// <summary>
        /// Applies one stored row to the filter being built. UDF rows are routed by the UDF's type,
        /// looked up in udfKeyIds by the row's id, and built-in rows are routed by the lookup
        /// table's column type; both branches write into the same target, so the order of rows only
        /// matters if two rows name the same column.
        /// </summary>
        private void SetIssueHubFilterOnIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter,
            Dictionary<int, int> udfKeyIds
        )
        {
            // The same UdfOrColumnId field means a UDF id when IsUdf is set and an IssueHubColumns
            // value otherwise, so this flag must be checked before the id is interpreted.
            if (sourceIssueHubFilter.IsUdf)
            {
                // The dictionary indexer throws KeyNotFoundException when the UDF id is not among
                // the tab's UDF column selections, and a type value outside the cases below leaves
                // the target untouched because the switch has no default.
                switch ((UdfType)udfKeyIds[sourceIssueHubFilter.UdfOrColumnId])
                {
                    case UdfType.Text:
                        AddStringUdfIssueHubFilterToIssueFilter(sourceIssueHubFilter, targetIssueHubIssueFilter);
                        break;
                    case UdfType.List:
                        AddListUdfIssueHubFilterToIssueFilter(sourceIssueHubFilter, targetIssueHubIssueFilter);
                        break;
                    case UdfType.Date:
                        AddDateUdfIssueHubFilterToIssueFilter(sourceIssueHubFilter, targetIssueHubIssueFilter);
                        break;
                    case UdfType.Decimal:
                        AddDecimalUdfIssueHubFilterToIssueFilter(sourceIssueHubFilter, targetIssueHubIssueFilter);
                        break;
                    case UdfType.Number:
                        AddNumberUdfIssueHubFilterToIssueFilter(sourceIssueHubFilter, targetIssueHubIssueFilter);
                        break;
                    case UdfType.YesNo:
                        AddYesNoUdfIssueHubFilterToIssueFilter(sourceIssueHubFilter, targetIssueHubIssueFilter);
                        break;
                    case UdfType.Hyperlink:
                        AddHyperlinkUdfIssueHubFilterToIssueFilter(sourceIssueHubFilter, targetIssueHubIssueFilter);
                        break;
                }
            }
            else
            {
                // Unknown built-in column ids are rejected loudly here, whereas the pruning path
                // in RemoveFiltersFromUnselectedColumns silently skips them.
                if (!_columnIdToFilterColumnInfoLookup.ContainsKey(
                        (IssueHubColumns)sourceIssueHubFilter.UdfOrColumnId
                    ))
                {
                    const string name = "sourceIssueHubFilter.UdfOrColumnId";
                    throw new ArgumentOutOfRangeException(
                        name, $"{name} value of {sourceIssueHubFilter.UdfOrColumnId} is invalid"
                    );
                }

                // Example: a row with UdfOrColumnId equal to (int)IssueHubColumns.LaborHours
                // yields PropertyName "LaborHours" and type Double, so SetDoubleFilter builds a
                // DoubleFilter from the row's start and end values.
                var info = _columnIdToFilterColumnInfoLookup[(IssueHubColumns)sourceIssueHubFilter.UdfOrColumnId];

                // Each case reads a different set of fields from the row, matching the named
                // argument that the save side used when it created that row, for example
                // integerValue for Integer and dateRangeValue with startDateValue and endDateValue
                // for Date.
                switch (info.Type)
                {
                    case FilterColumnType.String:
                        SetStringFilter(sourceIssueHubFilter, targetIssueHubIssueFilter, info.PropertyName);
                        break;
                    case FilterColumnType.Integer:
                        SetIntegerFilter(sourceIssueHubFilter, targetIssueHubIssueFilter, info.PropertyName);
                        break;
                    case FilterColumnType.Double:
                        SetDoubleFilter(sourceIssueHubFilter, targetIssueHubIssueFilter, info.PropertyName);
                        break;
                    case FilterColumnType.Date:
                        SetDateFilter(sourceIssueHubFilter, targetIssueHubIssueFilter, info.PropertyName);
                        break;
                }
            }
        }

        /// <summary>
        /// Text UDFs keep only StringValue; the entry's key is the UDF id as a decimal string, for
        /// example id 42 becomes "42", which is the same key RemoveFiltersFromUnselectedColumns
        /// builds when copying UDF filters.
        /// </summary>
        private static void AddStringUdfIssueHubFilterToIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter
        )
        {
            // UDFKeyId is written back onto the entry because AddUdfFilterIfNeeded later switches
            // on it to choose how to turn the entry into a row again.
            targetIssueHubIssueFilter.UdfFilters.Add(sourceIssueHubFilter.UdfOrColumnId.ToString(), new UdfFilter()
            {
                UdFieldsId = sourceIssueHubFilter.UdfOrColumnId,
                StringFilter = sourceIssueHubFilter.StringValue,
                UDFKeyId = (int)UdfType.Text,
            });
        }

        /// <summary>
        /// List UDFs are stored and restored exactly like Text ones, as a plain string; only the
        /// UDFKeyId differs, which keeps the type intact through a save and reload.
        /// </summary>
        private static void AddListUdfIssueHubFilterToIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter
        )
        {
            targetIssueHubIssueFilter.UdfFilters.Add(sourceIssueHubFilter.UdfOrColumnId.ToString(), new UdfFilter()
            {
                UdFieldsId = sourceIssueHubFilter.UdfOrColumnId,
                StringFilter = sourceIssueHubFilter.StringValue,
                UDFKeyId = (int)UdfType.List,
            });
        }

        /// <summary>
        /// Rebuilds the range name and both bounds as one IssueHubDateFilter, mirroring what
        /// AddDateFilterIfNeeded flattened into the row's three date fields.
        /// </summary>
        private static void AddDateUdfIssueHubFilterToIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter
        )
        {
            targetIssueHubIssueFilter.UdfFilters.Add(sourceIssueHubFilter.UdfOrColumnId.ToString(), new UdfFilter()
            {
                UdFieldsId = sourceIssueHubFilter.UdfOrColumnId,
                DateFilter = new IssueHubDateFilter()
                {
                    RangeName = sourceIssueHubFilter.DateRangeValue,
                    Start = sourceIssueHubFilter.StartDateValue,
                    End = sourceIssueHubFilter.EndDateValue
                },
                UDFKeyId = (int)UdfType.Date,
            });
        }

        /// <summary>
        /// Decimal UDFs are held as a DoubleFilter range; either bound may be null, since the save
        /// side emits a row when at least one bound is present.
        /// </summary>
        private static void AddDecimalUdfIssueHubFilterToIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter
        )
        {
            targetIssueHubIssueFilter.UdfFilters.Add(sourceIssueHubFilter.UdfOrColumnId.ToString(), new UdfFilter()
            {
                UdFieldsId = sourceIssueHubFilter.UdfOrColumnId,
                DoubleFilter = new DoubleFilter()
                {
                    Start = sourceIssueHubFilter.DoubleStartValue,
                    End = sourceIssueHubFilter.DoubleEndValue
                },
                UDFKeyId = (int)UdfType.Decimal,
            });
        }

        /// <summary>
        /// Number UDFs use the integer range fields of the row, not IntegerValue, which only the
        /// built-in IssueNumber column uses.
        /// </summary>
        private static void AddNumberUdfIssueHubFilterToIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter
        )
        {
            targetIssueHubIssueFilter.UdfFilters.Add(sourceIssueHubFilter.UdfOrColumnId.ToString(), new UdfFilter()
            {
                UdFieldsId = sourceIssueHubFilter.UdfOrColumnId,
                IntegerRangeFilter = new IntegerRangeFilter()
                {
                    Start = sourceIssueHubFilter.IntegerStartValue,
                    End = sourceIssueHubFilter.IntegerEndValue
                },
                UDFKeyId = (int)UdfType.Number,
            });
        }

        /// <summary>
        /// YesNoValue is passed through as is; on the save side a row exists only when it had a
        /// value, so a loaded YesNo entry normally carries true or false.
        /// </summary>
        private static void AddYesNoUdfIssueHubFilterToIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter
        )
        {
            targetIssueHubIssueFilter.UdfFilters.Add(sourceIssueHubFilter.UdfOrColumnId.ToString(), new UdfFilter()
            {
                UdFieldsId = sourceIssueHubFilter.UdfOrColumnId,
                YesNoFilter = sourceIssueHubFilter.YesNoValue,
                UDFKeyId = (int)UdfType.YesNo,
            });
        }

        /// <summary>
        /// Hyperlink UDFs are another string-backed type; keeping UdfType.Hyperlink in UDFKeyId is
        /// what lets the entry come back as a hyperlink rather than text.
        /// </summary>
        private static void AddHyperlinkUdfIssueHubFilterToIssueFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter
        )
        {
            targetIssueHubIssueFilter.UdfFilters.Add(sourceIssueHubFilter.UdfOrColumnId.ToString(), new UdfFilter()
            {
                UdFieldsId = sourceIssueHubFilter.UdfOrColumnId,
                StringFilter = sourceIssueHubFilter.StringValue,
                UDFKeyId = (int)UdfType.Hyperlink,
            });
        }

        /// <summary>
        /// Writes the row's StringValue into the named string property, found by reflection so one
        /// method serves all 28 string columns in the lookup table.
        /// </summary>
        private static void SetStringFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter,
            string propertyName
        )
        {
            // Only public instance properties are searched, and the lookup is case sensitive, so
            // PropertyName must match the property's exact spelling.
            var propertyInfo = targetIssueHubIssueFilter.GetType().GetProperty(
                propertyName,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance
            );

            // A name with no matching property is skipped without error, while a property whose
            // type cannot hold a string makes SetValue throw.
            propertyInfo?.SetValue(targetIssueHubIssueFilter, sourceIssueHubFilter.StringValue);
        }

        /// <summary>
        /// Used only for IssueNumber, the lookup table's single Integer column; the target property
        /// must accept the row's nullable IntegerValue.
        /// </summary>
        private static void SetIntegerFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter,
            string propertyName
        )
        {
            var propertyInfo = targetIssueHubIssueFilter.GetType().GetProperty(
                propertyName,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance
            );

            // A null IntegerValue is written as null, clearing the property, rather than being
            // skipped.
            propertyInfo?.SetValue(targetIssueHubIssueFilter, sourceIssueHubFilter.IntegerValue);
        }

        /// <summary>
        /// Used only for LaborHours, the lookup table's single Double column; the two row bounds
        /// are regrouped into one DoubleFilter object.
        /// </summary>
        private static void SetDoubleFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter,
            string propertyName
        )
        {
            var propertyInfo = targetIssueHubIssueFilter.GetType().GetProperty(
                propertyName,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance
            );

            // A fresh DoubleFilter is built per call, so each loaded filter owns its own range
            // object.
            var doubleFilter = new DoubleFilter()
            {
                Start = sourceIssueHubFilter.DoubleStartValue,
                End = sourceIssueHubFilter.DoubleEndValue
            };

            propertyInfo?.SetValue(targetIssueHubIssueFilter, doubleFilter);
        }

        /// <summary>
        /// Serves all nine Date columns; the range name and both bounds travel together so a named
        /// range and a custom start and end survive a round trip.
        /// </summary>
        private static void SetDateFilter(
            IssueHubFilter sourceIssueHubFilter,
            IssueHubIssueFilter targetIssueHubIssueFilter,
            string propertyName
        )
        {
            var propertyInfo = targetIssueHubIssueFilter.GetType().GetProperty(
                propertyName,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance
            );

            // The range name is kept even when both dates are null, because a non-Custom name
            // alone is enough for the save side to emit a row.
            var dateFilter = new IssueHubDateFilter()
            {
                RangeName = sourceIssueHubFilter.DateRangeValue,
                Start = sourceIssueHubFilter.StartDateValue,
                End = sourceIssueHubFilter.EndDateValue
            };

            propertyInfo?.SetValue(targetIssueHubIssueFilter, dateFilter);
        }

        /// <summary>
        /// Flattens a filter object into rows for storage: each built-in property and each UDF
        /// entry becomes at most one row, with Guid.Empty as the row id, and anything unset is left
        /// out. The resulting order is strings, then IssueNumber, LaborHours, dates, and finally
        /// UDFs in the dictionary's key order.
        /// </summary>
        private static IEnumerable<IssueHubFilter> GenerateIssueHubFiltersFromIssueFilter(
            Guid tabId,
            IssueHubIssueFilter issueHubIssueFilter
        )
        {
            // A concrete list is built eagerly, so the returned sequence is fully materialised
            // before it reaches the repository.
            var filters = new List<IssueHubFilter>();

            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SubmittedBy, false, issueHubIssueFilter.SubmittedBy);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.OrganizationName, false, issueHubIssueFilter.OrganizationName);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.LocationName, false, issueHubIssueFilter.LocationName);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.AssignedTo, false, issueHubIssueFilter.AssignedTo);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.NextActionBy, false, issueHubIssueFilter.NextActionBy);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Subject, false, issueHubIssueFilter.Subject);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Priority, false, issueHubIssueFilter.Priority);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Severity, false, issueHubIssueFilter.Severity);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.IssueType, false, issueHubIssueFilter.IssueType);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SubStatusName, false, issueHubIssueFilter.SubStatusName);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.AssetName, false, issueHubIssueFilter.AssetName);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Cause, false, issueHubIssueFilter.Cause);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Class, false, issueHubIssueFilter.Class);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.EnteredBy, false, issueHubIssueFilter.EnteredBy);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.ProjectTitle, false, issueHubIssueFilter.ProjectTitle);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.QuickPickName, false, issueHubIssueFilter.QuickPickName);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.ReopenedBy, false, issueHubIssueFilter.ReopenedBy);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SubmissionMethod, false, issueHubIssueFilter.SubmissionMethod);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Subtype1, false, issueHubIssueFilter.Subtype1);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Subtype2, false, issueHubIssueFilter.Subtype2);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Subtype3, false, issueHubIssueFilter.Subtype3);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.Subtype4, false, issueHubIssueFilter.Subtype4);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SpecialFunction1, false, issueHubIssueFilter.SpecialFunction1);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SpecialFunction2, false, issueHubIssueFilter.SpecialFunction2);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SpecialFunction3, false, issueHubIssueFilter.SpecialFunction3);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SpecialFunction4, false, issueHubIssueFilter.SpecialFunction4);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SpecialFunction5, false, issueHubIssueFilter.SpecialFunction5);
            AddStringFilterIfNeeded(filters, tabId, (int)IssueHubColumns.ResponsibleDepartment, false, issueHubIssueFilter.ResponsibleDepartment);

            // IssueNumber is the one built-in column stored as a single integer rather than a
            // range; LaborHours is the one stored as a double range.
            AddIntegerFilterIfNeeded(filters, tabId, (int)IssueHubColumns.IssueNumber, false, issueHubIssueFilter.IssueNumber);
            AddDoubleFilterIfNeeded(filters, tabId, (int)IssueHubColumns.LaborHours, false, issueHubIssueFilter.LaborHours);

            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.SubmittedDate, false, issueHubIssueFilter.SubmittedDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.ActivityDate, false, issueHubIssueFilter.ActivityDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.RequiredByDate, false, issueHubIssueFilter.RequiredByDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.AssignedDate, false, issueHubIssueFilter.AssignedDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.EnteredDate, false, issueHubIssueFilter.EnteredDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.EscalateDate, false, issueHubIssueFilter.EscalateDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.NextActionDate, false, issueHubIssueFilter.NextActionDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.ReopenedDate, false, issueHubIssueFilter.ReopenedDate);
            AddDateFilterIfNeeded(filters, tabId, (int)IssueHubColumns.TargetDate, false, issueHubIssueFilter.TargetDate);

            // Each UDF entry is converted through its own UDFKeyId, not through the dictionary
            // key, so the key string is not read back here.
            foreach (var udfFilterKey in issueHubIssueFilter.UdfFilters.Keys)
            {
                AddUdfFilterIfNeeded(filters, tabId, issueHubIssueFilter.UdfFilters[udfFilterKey]);
            }

            return filters;
        }

        /// <summary>
        /// Blank strings, including whitespace-only ones such as "  ", count as no filter, so
        /// clearing a text box in the filter removes that row on the next save.
        /// </summary>
        private static void AddStringFilterIfNeeded(
            IList<IssueHubFilter> filters,
            Guid tabId,
            int columnId,
            bool isUdf,
            string value
        )
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // The row id is Guid.Empty here and in every other Add helper below.
                filters.Add(new IssueHubFilter(Guid.Empty, tabId, columnId, isUdf, value));
            }
        }

        /// <summary>
        /// A null IssueNumber means no filter; zero is a real value and still produces a row.
        /// </summary>
        private static void AddIntegerFilterIfNeeded(
            IList<IssueHubFilter> filters,
            Guid tabId,
            int columnId,
            bool isUdf,
            int? value
        )
        {
            if (value.HasValue)
            {
                filters.Add(new IssueHubFilter(Guid.Empty, tabId, columnId, isUdf, integerValue: value));
            }
        }

        /// <summary>
        /// A null DoubleFilter and a DoubleFilter with both bounds null are both treated as no
        /// filter.
        /// </summary>
        private static void AddDoubleFilterIfNeeded(
            IList<IssueHubFilter> filters,
            Guid tabId,
            int columnId,
            bool isUdf,
            DoubleFilter value
        )
        {
            // When the condition is true at least one null-conditional access returned a value,
            // which proves value is not null, so value.Start below cannot throw.
            if (value?.Start != null || value?.End != null)
            {
                filters.Add(
                    new IssueHubFilter(Guid.Empty, tabId, columnId, isUdf, doubleStartValue: value.Start, doubleEndValue: value.End)
                );
            }
        }

        /// <summary>
        /// Emits a row when a range name is set, except that the name "Custom" additionally needs a
        /// start or an end date; for example Custom with no dates is dropped, Custom with only a
        /// start is saved, and any other non-blank name is saved even with both dates null.
        /// </summary>
        private static void AddDateFilterIfNeeded(
            IList<IssueHubFilter> filters,
            Guid tabId,
            int columnId,
            bool isUdf,
            IssueHubDateFilter value
        )
        {
            // The comparison with "Custom" is ordinal and case sensitive, so a name such as
            // "custom" is treated like any named range and saved without dates.
            if (!string.IsNullOrWhiteSpace(value?.RangeName) &&
                (value.RangeName != "Custom" || value.Start != null || value.End != null))
            {
                filters.Add(
                    new IssueHubFilter(
                        Guid.Empty,
                        tabId,
                        columnId,
                        isUdf,
                        dateRangeValue: value.RangeName,
                        startDateValue: value.Start,
                        endDateValue: value.End
                    )
                );
            }
        }

        /// <summary>
        /// Reached only for Number UDFs; either bound on its own is enough to emit a row, and a
        /// null range is skipped.
        /// </summary>
        private static void AddIntegerRangeFilterIfNeeded(
            IList<IssueHubFilter> filters,
            Guid tabId,
            int columnId,
            bool isUdf,
            IntegerRangeFilter value
        )
        {
            if (value?.Start != null || value?.End != null)
            {
                filters.Add(
                    new IssueHubFilter(Guid.Empty, tabId, columnId, isUdf, integerStartValue: value.Start, integerEndValue: value.End)
                );
            }
        }

        /// <summary>
        /// Reached only for YesNo UDFs; false is a real filter and produces a row, only null is
        /// skipped.
        /// </summary>
        private static void AddYesNoFilterIfNeeded(
            IList<IssueHubFilter> filters,
            Guid tabId,
            int columnId,
            bool isUdf,
            bool? value
        )
        {
            if (value.HasValue)
            {
                filters.Add(new IssueHubFilter(Guid.Empty, tabId, columnId, isUdf, yesNoValue: value));
            }
        }

        /// <summary>
        /// Picks the Add helper from the entry's stored UDF type and passes isUdf true, so the
        /// row's id is read back as a UDF id rather than a column id on load.
        /// </summary>
        private static void AddUdfFilterIfNeeded(
            IList<IssueHubFilter> filters,
            Guid tabId,
            UdfFilter udfFilter
        )
        {
            // Entries whose UDFKeyId matches none of the cases produce no row and are dropped from
            // what is saved.
            switch ((UdfType)udfFilter.UDFKeyId)
            {
                // These three types share the string path on save; on load the tab's column
                // selections decide which of the three the row becomes again.
                case UdfType.Text:
                case UdfType.List:
                case UdfType.Hyperlink:
                    AddStringFilterIfNeeded(filters, tabId, udfFilter.UdFieldsId, true, udfFilter.StringFilter);
                    break;
                case UdfType.Decimal:
                    AddDoubleFilterIfNeeded(filters, tabId, udfFilter.UdFieldsId, true, udfFilter.DoubleFilter);
                    break;
                case UdfType.Date:
                    AddDateFilterIfNeeded(filters, tabId, udfFilter.UdFieldsId, true, udfFilter.DateFilter);
                    break;
                case UdfType.Number:
                    AddIntegerRangeFilterIfNeeded(filters, tabId, udfFilter.UdFieldsId, true, udfFilter.IntegerRangeFilter);
                    break;
                case UdfType.YesNo:
                    AddYesNoFilterIfNeeded(filters, tabId, udfFilter.UdFieldsId, true, udfFilter.YesNoFilter);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the filter object for a tab by reading the tab's column selections first, for
        /// UDF types, and then the stored rows, applying each row in turn to a new empty filter; a
        /// tab with no stored rows yields an empty filter.
        /// </summary>
        public async Task<IssueHubIssueFilter> GetBaseFilterForTab(Guid tabId)
        {
            // An empty tab id is rejected before any repository call is made.
            if (tabId == Guid.Empty) throw new ArgumentException("'tabId' cannot be empty.", nameof(tabId));

            // Selections are needed here only to learn each UDF column's type; stored rows for
            // built-in columns do not depend on them.
            var selectedColumns = await _issueHubColumnSelectionsRepository.GetIssueHubColumnSelections(tabId);
            // ToDictionary throws if two UDF selections share the same UdfOrColumnId, so UDF ids
            // must be unique within a tab's selections.
            var columnUdfKeyIds = selectedColumns.Where(x => x.IsUDF).ToDictionary(x => x.UdfOrColumnId, x => x.UdfKeyId);

            // These rows are the ones written by SaveBaseFiltersForTab, so their field layout must
            // match what the Add helpers above produce.
            var filters = await _issueHubFiltersRepository.GetBaseFiltersForTab(tabId);
            var issueFilter = new IssueHubIssueFilter();

            // Rows for built-in columns and UDFs are mixed in one loop; the IsUdf flag on each row
            // sends it down the right branch.
            foreach (var filter in filters)
            {
                SetIssueHubFilterOnIssueFilter(filter, issueFilter, columnUdfKeyIds);
            }

            return issueFilter;
        }

        /// <summary>
        /// Validates all three arguments, then saves only when the tab is custom; for any other tab
        /// the call returns without writing and without error.
        /// </summary>
        public async Task SaveBaseFilterForTab(Guid tabId, IssueHubIssueFilter filter, string initiatingUser)
        {
            if (tabId == Guid.Empty) throw new ArgumentException("'tabId' cannot be empty.", nameof(tabId));
            if (filter is null) throw new ArgumentNullException(nameof(filter));
            if (string.IsNullOrWhiteSpace( initiatingUser )) throw new ArgumentException("'initiatingUser' cannot be blank or null.", nameof(initiatingUser));

            // The custom check comes after validation, so bad arguments throw even for tabs that
            // would not be saved.
            var tabIsCustom = await _issueHubTabs.IsCustomTab(tabId);
            if (tabIsCustom)
            {
                // Unset values are filtered out here, so a filter object whose properties are all
                // empty produces an empty row list for the repository.
                var filters = GenerateIssueHubFiltersFromIssueFilter(
                    tabId,
                    filter
                );
                await _issueHubFiltersRepository.SaveBaseFiltersForTab(tabId, filters, initiatingUser);
            }
        }

        /// <summary>
        /// Keeps only the filters whose columns are still selected on a custom tab, by loading the
        /// current filter, copying the selected columns' values into a new filter object and saving
        /// that object's rows; filters on deselected columns are never copied and so never reach
        /// the save.
        /// </summary>
        public async Task RemoveFiltersFromUnselectedColumns(Guid tabId, string initiatingUser)
        {
            if (string.IsNullOrWhiteSpace(initiatingUser)) throw new ArgumentException($"{nameof(initiatingUser)} must not be blank", nameof(initiatingUser));

            // Do not do anything for non custom tabs
            var tabIsCustom = await _issueHubTabs.IsCustomTab(tabId);
            // The tab id is not checked before this call; if an empty id is reported as custom,
            // GetBaseFilterForTab below throws ArgumentException for it.
            if (!tabIsCustom) return;

            // Get filter, column selections
            var selectedColumns = await _issueHubColumnSelectionsRepository.GetIssueHubColumnSelections(tabId);
            // This call reads the column selections a second time internally, to learn UDF types
            // for decoding the stored rows.
            var filter = await GetBaseFilterForTab(tabId);

            // Create new empty filter property by property
            var updatedFilter = new IssueHubIssueFilter();
            // Despite its name this holds the IssueHubIssueFilter type itself, used to look up
            // built-in column properties by name.
            var udfFilterType = typeof(IssueHubIssueFilter);
            // Only selected columns are visited, so a filter on an unselected column is not copied
            // and stays at the new filter's initial value.
            foreach (var selectedColumn in selectedColumns.Where(c => c.IsSelected))
            {
                // Built-in columns are copied through their lookup-table property, UDF columns
                // through their dictionary entry.
                if (!selectedColumn.IsUDF)
                {
                    var columnEnum = (IssueHubColumns)selectedColumn.UdfOrColumnId;
                    // Built-in columns missing from the lookup table are skipped here without
                    // error.
                    if (_columnIdToFilterColumnInfoLookup.ContainsKey(columnEnum))
                    {
                        var columnInfo = _columnIdToFilterColumnInfoLookup[columnEnum];
                        var prop = udfFilterType.GetProperty(
                            columnInfo.PropertyName,
                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance
                        );

                        if (prop != null)
                        {
                            //Get a reference to the value on the old filter and set it so it does not get wiped
                            var oldFilterValue = prop.GetValue(filter);
                            // The copied value is the same object held by the old filter, for
                            // example the same IssueHubDateFilter instance, which is harmless
                            // because the old filter is discarded afterwards.
                            prop.SetValue(updatedFilter, oldFilterValue);
                        }
                    }
                }
                else
                {
                    // Copy remaining UDF filter over
                    var udfKey = selectedColumn.UdfOrColumnId.ToString();
                    // The key must be the UDF id in decimal string form, matching the keys created
                    // by the Add...UdfIssueHubFilterToIssueFilter methods during load.
                    if (filter.UdfFilters.ContainsKey(udfKey))
                    {
                        // Indexer assignment is used instead of Add, so a UDF selected twice in
                        // the list just overwrites its own entry.
                        updatedFilter.UdfFilters[udfKey] = filter.UdfFilters[udfKey];
                    }
                }
            }

            // Pruned columns now hold no value, so GenerateIssueHubFiltersFromIssueFilter leaves
            // them out of the rows.
            var filtersToSave = GenerateIssueHubFiltersFromIssueFilter(tabId, updatedFilter);

            // The pruned row list is passed straight to the repository; unlike
            // SaveBaseFilterForTab this path does not validate the filter again because it built
            // it itself.
            await _issueHubFiltersRepository.SaveBaseFiltersForTab(tabId, filtersToSave, initiatingUser);
        }

        /// <summary>
        /// Pairs a filter property name with its value kind; both are fixed at construction and
        /// read only by the lookup table's users.
        /// </summary>
        private class FilterColumnInfo
        {
            public string PropertyName { get; }
            public FilterColumnType Type { get; }

            public FilterColumnInfo(string propertyName, FilterColumnType type)
            {
                PropertyName = propertyName;
                Type = type;
            }
        }

        /// <summary>
        /// Chooses which Set method and which row fields handle a built-in column: String uses
        /// StringValue, Integer uses IntegerValue, Double uses the double range and Date uses the
        /// range name with both dates.
        /// </summary>
        private enum FilterColumnType
        {
            String,
            Integer,
            Double,
            Date
        }
    }
}
