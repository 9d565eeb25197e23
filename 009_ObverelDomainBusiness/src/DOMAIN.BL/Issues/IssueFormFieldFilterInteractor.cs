/*
 * Strips from issues the fields a user should not see, based on each issue's form and the user's
 * permission flags. The public method pairs each issue with the form whose Id matches the issue's
 * form, falling back to the default form. The private overload then filters the custom fields
 * (Udfs) through CanUserSeeUdf and sets standard properties, found by reflection, to null. A
 * standard property survives if it is in the always-include list, or if the form has a field whose
 * FieldId equals the property's entry in PropertyMappings and the user holds any permission listed
 * for it in IssuePropertiesControlledByPermission.
 */
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.Permissions;
using System.Reflection;

namespace Obverel.Domain.Business.Issues
{
    public class IssueFormFieldFilterInteractor : IIssueFormFieldFilterInteractor
    {
        /// <summary>
        /// The result is lazy: nothing is filtered until it is enumerated, and each enumeration
        /// repeats the form lookup and the filtering.
        /// </summary>
        public IEnumerable<ViewIssue> RemoveHiddenFields(IEnumerable<ViewIssue> issues,
            IList<ViewIssueForm> issueForms,
            ViewIssueForm defaultForm,
            Permission userPermissions)
        {
            // An issue with no form, or whose form Id matches none of issueForms, is filtered
            // against defaultForm; if several forms share an Id, the first one wins.
            return issues.Select(i => RemoveHiddenFields(i,
                issueForms.FirstOrDefault(isf => isf.Id == i.IssueForm?.Id) ?? defaultForm,
                userPermissions)
            );
        }

        private static ViewIssue RemoveHiddenFields(ViewIssue viewIssue,
            ViewIssueForm requirements,
            Permission userPermissions)
        {
            var issue = viewIssue;

            // Each Udf category becomes a lazy Where over the original sequence; a null category,
            // or a null Udfs, leaves that category null rather than empty.
            issue.Udfs = new IssueUdfs
            {
                Number = viewIssue.Udfs?.Number?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                LargeText = viewIssue.Udfs?.LargeText?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                Text = viewIssue.Udfs?.Text?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                Date = viewIssue.Udfs?.Date?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                Decimal = viewIssue.Udfs?.Decimal?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                YesNo = viewIssue.Udfs?.YesNo?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                Hyperlink = viewIssue.Udfs?.Hyperlink?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                AssociatedIssue = viewIssue.Udfs?.AssociatedIssue?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                MultiSelectList = viewIssue.Udfs?.MultiSelectList?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                ),
                List = viewIssue.Udfs?.List?.Where(
                    udf => CanUserSeeUdf(udf, requirements.Fields, userPermissions)
                )
            };

            // Every nullable ViewIssue property not in IssuePropertiesToAlwaysInclude must have a
            // key in PropertyMappings, because the dictionary indexer below throws
            // KeyNotFoundException for a missing name.
            foreach (var property in IssuePropertiesToFilter)
            {
                // Example: AssignedToUser maps to field 3, so it is cleared when the form has no
                // field 3 or the user lacks ViewIssueAssignment; AssignedDate and AutoAssignType
                // share field 3 and the same flag, so all three are shown or hidden together.
                if (requirements.Fields.All(f => f.FieldId != PropertyMappings[property.Name])
                    || !DoesUserHavePermissionToSeeProperty(property.Name, userPermissions))
                {
                    // Only properties that pass IsNullable reach this line, so each of them can
                    // hold null.
                    property.SetValue(viewIssue, null);
                }
            }

            return viewIssue;
        }

        /// <summary>
        /// A property absent from the permission map needs no permission; otherwise HasFlag
        /// requires every bit of the mapped flag to be set in userPermissions.
        /// </summary>
        private static bool DoesUserHavePermissionToSeeProperty(string propertyName, Permission userPermissions)
        {
            return !IssuePropertiesControlledByPermission.ContainsKey(propertyName)
                   || userPermissions.HasFlag(IssuePropertiesControlledByPermission[propertyName]);
        }

        /// <summary>
        /// Re-reads ViewIssue's public properties by reflection on every access, excluding the
        /// always-included names and any non-nullable value-type property, since those cannot be
        /// set to null.
        /// </summary>
        private static IEnumerable<PropertyInfo> IssuePropertiesToFilter => typeof(ViewIssue).GetProperties()
            .Where(p => !IssuePropertiesToAlwaysInclude.Contains(p.Name) && IsNullable(p.PropertyType));

        /// <summary>
        /// True for reference types and for Nullable&lt;T&gt;; for example, int? gives true and int
        /// gives false.
        /// </summary>
        private static bool IsNullable(Type type)
            => !type.IsValueType || Nullable.GetUnderlyingType(type) is not null;

        // For some reason we always return these values no matter what.
        private static IEnumerable<string> IssuePropertiesToAlwaysInclude => new List<string>
        {
            "IssueForm",
            "Iid",
            "IssueNumber",
            "IssueType",
            "IsOpen",
            "Subject",
            "LaborHours",
            "Solution",
            "Organization",
            "SubmittedByUser",
            "SubmittedDate",
            "ShouldSuppressEmailNotifications",
            "IsGlobalIssue",
            "IsChildIssue",
            "LastActivityByUser",
            "LastActivityDate",
            "Udfs",
            "EnteredDate",
            "EscalateDate",
            "SubmissionMethod",
            "IssueTemplate",
            "ServiceLevel"
        };

        /// <summary>
        /// Lists the properties that also need a permission flag on top of being on the form; a new
        /// dictionary is built on each access.
        /// </summary>
        private static IDictionary<string, Permission> IssuePropertiesControlledByPermission =>
            new Dictionary<string, Permission>
            {
                { "AssignedDate", Permission.ViewIssueAssignment },
                { "AssignedToUser", Permission.ViewIssueAssignment },
                { "AutoAssignType", Permission.ViewIssueAssignment },
                { "NextActionUser", Permission.ViewIssueAssignment },
                { "NextActionDate", Permission.ViewIssueAssignment },
                { "Project", Permission.UseProject }
            };

        /// <summary>
        /// Maps a ViewIssue property name to the form FieldId that controls it, and several names
        /// can share one id: the five CustomRecordField properties all use 36. Because the
        /// dictionary is rebuilt on each access, a caller that changes the returned dictionary
        /// changes only its own instance.
        /// </summary>
        public static IDictionary<string, int> PropertyMappings => new Dictionary<string, int>
        {
            { "AdjustedTimeOpen", 1 },
            { "Assets", 2 },
            { "AssignedToUser", 3 },
            { "AutoAssignType", 3 },
            { "AssignedDate", 3 },
            { "Cause", 7 },
            { "Class", 8 },
            { "ClosedDate", 9 },
            { "ClosedByUser", 10 },
            { "ConfigItem", 11 },
            { "Description", 12 },
            { "EnteredByUser", 14 },
            { "EnteredDate", 14 },
            { "IsFirstCallResolution", 16 },
            { "FirstResponseTime", 17 },
            { "IssueTemplate", 18 },
            { "SubmissionMethod", 19 },
            { "IssueType", 30 },
            { "Location", 34 },
            { "Project", 35 },
            { "Subject", 37 },
            { "LaborHours", 53 },
            { "ParentIssue", 54 },
            { "NextActionUser", 56 },
            { "NextActionDate", 56 },
            { "Organization", 57 },
            { "Priority", 58 },
            { "ReopenedByUser", 59 },
            { "ReopenedDate", 59 },
            { "RequiredByDate", 60 },
            { "ResponsibleDepartment", 61 },
            { "Severity", 62 },
            { "Solution", 63 },
            { "SubmittedByUser", 64 },
            { "SubStatus", 65 },
            { "SubType1", 66 },
            { "SubType2", 67 },
            { "SubType3", 68 },
            { "SubType4", 69 },
            { "ShouldSuppressEmailNotifications", 70 },
            { "TargetDate", 71 },
            { "TotalTimeOpen", 73 },
            { "CustomRecordField1", 36 },
            { "CustomRecordField2", 36 },
            { "CustomRecordField3", 36 },
            { "CustomRecordField4", 36 },
            { "CustomRecordField5", 36 }
        };

        /// <summary>
        /// A Udf is kept if any form field admits it; a form with no fields makes Any false, so
        /// every Udf of the issue is dropped.
        /// </summary>
        private static bool CanUserSeeUdf(Udf udf, IEnumerable<ViewIssueFormField> fields, Permission userPermissions) =>
            fields.Any(f => CanUserSeeUdf(f, udf, userPermissions));

        /// <summary>
        /// A field admits a Udf when its UDFId equals the Udf's UdfIid; a private Udf also needs
        /// the UdfView flag, while a non-private one needs no flag.
        /// </summary>
        private static bool CanUserSeeUdf(ViewIssueFormField field, Udf udf, Permission userPermissions) =>
            field.UDFId == udf.UdfIid
            && (userPermissions.HasFlag(Permission.UdfView) || !udf.IsPrivate);
    }
}
