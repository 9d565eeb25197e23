/*
 * Registers AutoMapper maps that turn issue-creation input, a viewed issue, a substatus rule and a
 * task-creation request into audit-history objects. The constructor registers each map once, and
 * AutoMapper picks them up when the profile is added to a mapper configuration. Every map uses
 * MemberList.None, so destination members left unconfigured are not reported by configuration
 * validation, though same-named members still map by convention. User-defined field collections
 * are flattened by two static helpers into one list of IssueAuditHistoryUdf with string values,
 * and both helpers share MapYesNoValue for yes/no fields.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Issues.History.MappingProfiles
{
    public class AuditableIssueFieldsMappingProfile : Profile
    {
        /// <summary>
        /// Each call registers a different source type, so none of these maps overrides another and
        /// their order has no effect on the result.
        /// </summary>
        public AuditableIssueFieldsMappingProfile()
        {
            MapFromCreateIssue();
            MapFromViewIssue();
            MapFromSubstatusRule();
            MapFromCreateTask();
        }

        private void MapFromCreateTask()
        {
            // Only Task needs explicit configuration because its source member is TextTask; other
            // AuditIssueRequest members with matching names on CreateIssueTask are still filled by
            // AutoMapper's name convention.
            CreateMap<global::Obverel.Domain.Models.Issue.Create.CreateIssueTask, global::Obverel.Domain.Models.Issue.History.IssueAuditHistory.AuditIssueRequest>(MemberList.None)
            .ForMember(dest => dest.Task, opt => opt.MapFrom(src => src.TextTask));
        }

        private void MapFromSubstatusRule()
        {
            // The rule's SubstatusID is copied into SubstatusIid, so audit requests from
            // automation carry the substatus in the same member that MapFromCreateIssue fills from
            // SubStatusIid.
            CreateMap<global::Obverel.Domain.Models.Automation.SubstatusRule, global::Obverel.Domain.Models.Issue.History.IssueAuditHistory.AuditIssueRequest>(MemberList.None)
                .ForMember(dest => dest.SubstatusIid, opt => opt.MapFrom(src => src.SubstatusID));
        }

        private void MapFromCreateIssue()
        {
            // Most members copy a same-named source value. The ones that rename are RespDeptIid
            // from ResponsibleDepartmentIid, SubstatusIid from SubStatusIid and SubTypeIid from
            // SubType1Iid, and Udfs is rebuilt as a flat list by MapUdfsFromCreateIssue.
            CreateMap<global::Obverel.Domain.Models.Issue.Create.CreateIssue, global::Obverel.Domain.Models.Issue.History.IssueAuditHistory.AuditIssueRequest>(MemberList.None)
                .ForMember(dest => dest.CauseIid, opt => opt.MapFrom(src => src.CauseIid))
                .ForMember(dest => dest.ConfigItemIid, opt => opt.MapFrom(src => src.ConfigItemIid))
                .ForMember(dest => dest.ClassIid, opt => opt.MapFrom(src => src.ClassIid))
                .ForMember(dest => dest.IssueTypeIid, opt => opt.MapFrom(src => src.IssueTypeIid))
                .ForMember(dest => dest.LocationIid, opt => opt.MapFrom(src => src.LocationIid))
                .ForMember(dest => dest.Note, opt => opt.MapFrom(src => src.Note))
                .ForMember(dest => dest.OrganizationIid, opt => opt.MapFrom(src => src.OrganizationIid))
                .ForMember(dest => dest.PriorityIid, opt => opt.MapFrom(src => src.PriorityIid))
                .ForMember(dest => dest.ProjectIid, opt => opt.MapFrom(src => src.ProjectIid))
                .ForMember(dest => dest.RequiredByDate, opt => opt.MapFrom(src => src.RequiredByDate))
                .ForMember(dest => dest.RespDeptIid, opt => opt.MapFrom(src => src.ResponsibleDepartmentIid))
                .ForMember(dest => dest.SeverityIid, opt => opt.MapFrom(src => src.SeverityIid))
                .ForMember(dest => dest.SubstatusIid, opt => opt.MapFrom(src => src.SubStatusIid))
                .ForMember(dest => dest.SubmittedDate, opt => opt.MapFrom(src => src.SubmittedDate))
                .ForMember(dest => dest.Subject, opt => opt.MapFrom(src => src.Subject))
                .ForMember(dest => dest.SubTypeIid, opt => opt.MapFrom(src => src.SubType1Iid))
                .ForMember(dest => dest.SubType2Iid, opt => opt.MapFrom(src => src.SubType2Iid))
                .ForMember(dest => dest.SubType3Iid, opt => opt.MapFrom(src => src.SubType3Iid))
                .ForMember(dest => dest.SubType4Iid, opt => opt.MapFrom(src => src.SubType4Iid))
                .ForMember(dest => dest.TargetDate, opt => opt.MapFrom(src => src.TargetDate))
                .ForMember(dest => dest.Udfs, opt => opt.MapFrom(src => MapUdfsFromCreateIssue(src.Udfs)));
                //ignore AssetTag, as it wont be available from createIssue
        }

        private void MapFromViewIssue()
        {
            // ViewIssue holds lookups as nested objects, and each one is split into flat Iid and
            // Name members, plus Id for the assigned user, next-action user and location. Project
            // maps differently: Id goes to ProjectCode and Name to ProjectTitle. With
            // expression-based MapFrom, a null nested object such as an unassigned AssignedToUser
            // leaves the destination member at its default instead of throwing.
            CreateMap<ViewIssue, ViewAuditableFields>(MemberList.None)
            .ForMember(dest => dest.AssignedToIid, opt => opt.MapFrom(src => src.AssignedToUser.Iid))
            .ForMember(dest => dest.AssignedToName, opt => opt.MapFrom(src => src.AssignedToUser.Name))
            .ForMember(dest => dest.AssignedToId, opt => opt.MapFrom(src => src.AssignedToUser.Id))
            .ForMember(dest => dest.NextActionedToIid, opt => opt.MapFrom(src => src.NextActionUser.Iid))
            .ForMember(dest => dest.NextActionedToName, opt => opt.MapFrom(src => src.NextActionUser.Name))
            .ForMember(dest => dest.NextActionedToId, opt => opt.MapFrom(src => src.NextActionUser.Id))
            .ForMember(dest => dest.CauseIid, opt => opt.MapFrom(src => src.Cause.Iid))
            .ForMember(dest => dest.Cause, opt => opt.MapFrom(src => src.Cause.Name))
            .ForMember(dest => dest.ClassIid, opt => opt.MapFrom(src => src.Class.Iid))
            .ForMember(dest => dest.Class, opt => opt.MapFrom(src => src.Class.Name))
            .ForMember(dest => dest.ConfigItemIid, opt => opt.MapFrom(src => src.ConfigItem.Iid))
            .ForMember(dest => dest.ConfigItem, opt => opt.MapFrom(src => src.ConfigItem.Name))
            .ForMember(dest => dest.IssueTypeIid, opt => opt.MapFrom(src => src.IssueType.Iid))
            .ForMember(dest => dest.IssueType, opt => opt.MapFrom(src => src.IssueType.Name))
            .ForMember(dest => dest.LocationIid, opt => opt.MapFrom(src => src.Location.Iid))
            .ForMember(dest => dest.LocationName, opt => opt.MapFrom(src => src.Location.Name))
            .ForMember(dest => dest.LocationID, opt => opt.MapFrom(src => src.Location.Id))
            .ForMember(dest => dest.OrganizationIid, opt => opt.MapFrom(src => src.Organization.Iid))
            .ForMember(dest => dest.Organization, opt => opt.MapFrom(src => src.Organization.Name))
            .ForMember(dest => dest.PriorityIid, opt => opt.MapFrom(src => src.Priority.Iid))
            .ForMember(dest => dest.Priority, opt => opt.MapFrom(src => src.Priority.Name))
            .ForMember(dest => dest.ProjectIid, opt => opt.MapFrom(src => src.Project.Iid))
            .ForMember(dest => dest.ProjectCode, opt => opt.MapFrom(src => src.Project.Id))
            .ForMember(dest => dest.ProjectTitle, opt => opt.MapFrom(src => src.Project.Name))
            .ForMember(dest => dest.RequiredByDate, opt => opt.MapFrom(src => src.RequiredByDate))
            .ForMember(dest => dest.RespDeptIid, opt => opt.MapFrom(src => src.ResponsibleDepartment.Iid))
            .ForMember(dest => dest.RespDept, opt => opt.MapFrom(src => src.ResponsibleDepartment.Name))
            .ForMember(dest => dest.SeverityIid, opt => opt.MapFrom(src => src.Severity.Iid))
            .ForMember(dest => dest.Severity, opt => opt.MapFrom(src => src.Severity.Name))
            .ForMember(dest => dest.Subject, opt => opt.MapFrom(src => src.Subject))
            .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
            .ForMember(dest => dest.SubstatusIid, opt => opt.MapFrom(src => src.SubStatus.Iid))
            .ForMember(dest => dest.Substatus, opt => opt.MapFrom(src => src.SubStatus.Name))
            .ForMember(dest => dest.SubmittedDate, opt => opt.MapFrom(src => src.SubmittedDate))
            .ForMember(dest => dest.SubTypeIid, opt => opt.MapFrom(src => src.SubType1.Iid))
            .ForMember(dest => dest.SubType, opt => opt.MapFrom(src => src.SubType1.Name))
            .ForMember(dest => dest.SubType2Iid, opt => opt.MapFrom(src => src.SubType2.Iid))
            .ForMember(dest => dest.SubType2, opt => opt.MapFrom(src => src.SubType2.Name))
            .ForMember(dest => dest.SubType3Iid, opt => opt.MapFrom(src => src.SubType3.Iid))
            .ForMember(dest => dest.SubType3, opt => opt.MapFrom(src => src.SubType3.Name))
            .ForMember(dest => dest.SubType4Iid, opt => opt.MapFrom(src => src.SubType4.Iid))
            .ForMember(dest => dest.SubType4, opt => opt.MapFrom(src => src.SubType4.Name))
            .ForMember(dest => dest.ClosedDate, opt => opt.MapFrom(src => src.ClosedDate))
            .ForMember(dest => dest.Udfs, opt => opt.MapFrom(src => MapUdfsFromViewIssue(src.Udfs)));

            //ignore AssetTag, as it wont be available from viewIssue
        }

        /// <summary>
        /// Flattens the typed UDF groups of a viewed issue into one list. Entries are appended
        /// group by group in a fixed order (text, large text, hyperlink, date, number, decimal,
        /// yes/no, list), and entries within each group keep their source order.
        /// </summary>
        private static IEnumerable<IssueAuditHistoryUdf> MapUdfsFromViewIssue(IssueUdfs udfs)
        {
            // A missing UDF container yields an empty sequence, so the mapped Udfs is never null
            // for this case.
            if (udfs == null)
                return Enumerable.Empty<IssueAuditHistoryUdf>();

            var list = new List<IssueAuditHistoryUdf>();

            // Entries from a viewed issue carry the field's Name as UdfDisplayName; the
            // create-path helper has no name to copy and leaves it unset.
            list.AddRange(udfs.Text.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.TextSimple,
                Value = u.Value              // TextUdf.Value is string
            }));

            list.AddRange(udfs.LargeText.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.TextLarge,
                Value = u.Value
            }));

            list.AddRange(udfs.Hyperlink.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.Hyperlink,
                Value = u.Value
            }));

            // Dates are written as year-month-day with zero padding, independent of culture. A
            // null date stays null rather than becoming an empty string.
            list.AddRange(udfs.Date.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.Date,
                Value = u.Value?.ToString("yyyy-MM-dd")
            }));

            // Parameterless ToString uses the current culture, so the text stored for a numeric
            // value can depend on the thread culture at mapping time.
            list.AddRange(udfs.Number.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.Number,
                Value = u.Value?.ToString()
            }));

            // Under a culture whose decimal separator is a comma, 1.5 becomes "1,5", so decimal
            // values recorded under different cultures may differ as text.
            list.AddRange(udfs.Decimal.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.Decimal,
                Value = u.Value?.ToString()
            }));

            // Yes/no fields are tagged with UdfType.WhichOne and turned into "Yes", "No" or an
            // empty string by MapYesNoValue.
            list.AddRange(udfs.YesNo.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.WhichOne,
                Value = MapYesNoValue(u.Value)
            }));

            // For a selection list the stored value is the chosen item's Name; when nothing is
            // selected, Value is null.
            list.AddRange(udfs.List.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                UdfDisplayName = u.Name,
                Type = UdfType.SelectionList,
                Value = u.Value?.Name
            }));

            return list;
        }

        /// <summary>
        /// Converts a nullable bool to audit text: true gives "Yes", false gives "No", and null
        /// gives an empty string. Other UDF types leave a missing value as null instead.
        /// </summary>
        private static string MapYesNoValue(bool? value)
        {
            if (value == null)
                return string.Empty;

            return value.Value ? "Yes" : "No";
        }

        /// <summary>
        /// Builds the same kind of flat list as MapUdfsFromViewIssue from creation input, in the
        /// same group order and with the same type tags and date format, so entries from both paths
        /// are written in the same form.
        /// </summary>
        private static IEnumerable<IssueAuditHistoryUdf> MapUdfsFromCreateIssue(
    CreateUdfIssueData udfs)
        {
            // A null container gives an empty sequence, matching the view-path helper.
            if (udfs == null)
                return Enumerable.Empty<IssueAuditHistoryUdf>();

            var list = new List<IssueAuditHistoryUdf>();

            // Single value types
            list.AddRange(udfs.Text.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.TextSimple,
                Value = u.Value
            }));

            // Large text and hyperlink values are copied unchanged as strings, as in the view
            // path.
            list.AddRange(udfs.LargeText.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.TextLarge,
                Value = u.Value
            }));

            list.AddRange(udfs.Hyperlink.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.Hyperlink,
                Value = u.Value
            }));

            // This uses the same format string as the view path, so a date entered at creation and
            // later read back from the issue produces identical text.
            list.AddRange(udfs.Date.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.Date,
                Value = u.Value?.ToString("yyyy-MM-dd")
            }));

            list.AddRange(udfs.Number.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.Number,
                Value = u.Value?.ToString()
            }));

            // Number and decimal values go through culture-dependent ToString here too, and null
            // stays null.
            list.AddRange(udfs.Decimal.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.Decimal,
                Value = u.Value?.ToString()
            }));

            // Yes/no input shares MapYesNoValue, so a null answer becomes an empty string on both
            // paths.
            list.AddRange(udfs.YesNo.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.WhichOne,
                Value = MapYesNoValue(u.Value)
            }));

            // Here the selection value is whatever the input value's ToString returns, not a Name
            // as in the view path. The two paths can therefore record different text for the same
            // choice.
            list.AddRange(udfs.List.Select(u => new IssueAuditHistoryUdf
            {
                UdfId = u.UdfId,
                Type = UdfType.SelectionList,
                Value = u.Value?.ToString()
            }));

            return list;
        }
    }
}
