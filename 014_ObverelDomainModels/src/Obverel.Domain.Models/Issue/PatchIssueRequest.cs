/*
 * Defines an issue patch request together with the static tables that say which issue fields a
 * patch may touch and how. A request names an issue by number and carries a list of PatchRequest
 * operations. The Definitions list gives, for each field, the path it is addressed by, the
 * operations allowed, the expected value type, and whether empty values, an index or several
 * values apply. IssueFormMappings separately maps field names to integers, keyed by the same
 * strings used as PatchType. Both tables are static members, so every request instance sees the
 * same rules.
 */
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Patch;
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue
{
    /// <summary>
    /// Implements IPatch; the only instance state is IssueNumber and Operations, while the
    /// per-field rules live in the static members.
    /// </summary>
    public class PatchIssueRequest : IPatch
    {
        /// <summary>
        /// Being an expression-bodied property, every read builds a fresh Dictionary, so changes
        /// made to a returned instance are lost on the next read, and reading it inside a loop
        /// allocates each time. Keys are PatchType names and use the default, case-sensitive
        /// comparer. CustomRecordField1 through CustomRecordField5 all map to 36, so the value
        /// alone does not show which custom field it came from. IssueType, SubType1 to SubType4 and
        /// every user-defined entry in Definitions have no key here. Reading those through the
        /// indexer throws KeyNotFoundException, so TryGetValue or ContainsKey must be used for
        /// them.
        /// </summary>
        public static IDictionary<string, int> IssueFormMappings => new Dictionary<string, int>()
        {
            { "Asset", 2 },{ "AssignedToUser", 3 },{ "SubmittedByUser", 64 },{ "Cause", 7 },{ "Class", 8 },{ "ConfigItem", 11 },{ "Description", 12 },{ "IsFirstCallResolution", 16 },{ "FirstResponseTime", 17 },{ "Location",34},{"Note",55},{"Project",35},{ "CustomRecordField1", 36 },{ "CustomRecordField2", 36 },{ "CustomRecordField3", 36 },{ "CustomRecordField4", 36 },{ "CustomRecordField5", 36 },{"Subject",37},{"NextActionUser",56},{"Organization",57},{"Priority",58},{"RequiredByDate",60},{"ResponsibleDepartment",61},{"Severity",62},{"Solution",63},{"Substatus",65},{"ShouldSuppressEmailNotifications",70},{"TargetDate",71}
        };

        /// <summary>
        /// Identifies the issue that all entries in Operations apply to; being a plain int, it
        /// reads 0 when never set.
        /// </summary>
        public int IssueNumber { get; set; }
        /// <summary>
        /// Nothing in this class checks Operations against Definitions, so a null or empty list and
        /// duplicate or unknown entries all pass through unchanged.
        /// </summary>
        public IList<PatchRequest> Operations { get; set; }

        /// <summary>
        /// Each entry ties a PatchType name to a BasePath of "/" plus a PatchIssueFieldPaths name.
        /// User-defined entries use two segments, for example PatchType "{UserDefined}_{Text}" with
        /// BasePath "/{UserDefined}/{Text}", and also declare a PatchIndex whose type is int. Most
        /// fields allow only Replace, but Note allows only Add. AssociatedIssue, MultiSelect and
        /// Asset allow Add and Remove with AllowMultiple set, and Asset has no index. Entries with
        /// AllowEmpty = false take strings or non-nullable int, as for Class, IssueType,
        /// Organization, Priority and SubmittedByUser, while other references take int?.
        /// FirstResponseTime expects DateTimeOffset?, whereas the other dates expect DateTime?.
        /// </summary>
        public static readonly IReadOnlyList<PatchDefinition> Definitions = new List<PatchDefinition>()
        {
            // Text fields
            new PatchDefinition() { PatchType = "Subject", BasePath = $"/{PatchIssueFieldPaths.Subject}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, AllowEmpty = false, ValueType = typeof(string) },
            new PatchDefinition() { PatchType = "Description", BasePath = $"/{PatchIssueFieldPaths.Description}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, AllowEmpty = false, ValueType = typeof(string) },
            new PatchDefinition() { PatchType = "Solution", BasePath = $"/{PatchIssueFieldPaths.Solution}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(string) },

            // Date fields
            new PatchDefinition() { PatchType = "TargetDate", BasePath = $"/{PatchIssueFieldPaths.TargetDate}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(DateTime?) },
            new PatchDefinition() { PatchType = "RequiredByDate", BasePath = $"/{PatchIssueFieldPaths.RequiredByDate}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(DateTime?) },

            // Boolean fields
            new PatchDefinition() { PatchType = "ShouldSuppressEmailNotifications", BasePath = $"/{PatchIssueFieldPaths.ShouldSuppressEmailNotifications}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(bool) },

            // Referenced Entities
            new PatchDefinition() { PatchType = "AssignedToUser", BasePath = $"/{PatchIssueFieldPaths.AssignedToUser}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "SubmittedByUser", BasePath = $"/{PatchIssueFieldPaths.SubmittedByUser}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int), AllowEmpty = false },
            new PatchDefinition() { PatchType = "NextActionUser", BasePath = $"/{PatchIssueFieldPaths.NextActionUser}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "Cause", BasePath = $"/{PatchIssueFieldPaths.Cause}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "Class", BasePath = $"/{PatchIssueFieldPaths.Class}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, AllowEmpty = false, ValueType = typeof(int) },
            new PatchDefinition() { PatchType = "ConfigItem", BasePath = $"/{PatchIssueFieldPaths.ConfigItem}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "IssueType", BasePath = $"/{PatchIssueFieldPaths.IssueType}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, AllowEmpty = false, ValueType = typeof(int) },
            new PatchDefinition() { PatchType = "SubType1", BasePath = $"/{PatchIssueFieldPaths.SubType1}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "SubType2", BasePath = $"/{PatchIssueFieldPaths.SubType2}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "SubType3", BasePath = $"/{PatchIssueFieldPaths.SubType3}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "SubType4", BasePath = $"/{PatchIssueFieldPaths.SubType4}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "Location", BasePath = $"/{PatchIssueFieldPaths.Location}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "Organization", BasePath = $"/{PatchIssueFieldPaths.Organization}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, AllowEmpty = false, ValueType = typeof(int) },
            new PatchDefinition() { PatchType = "Priority", BasePath = $"/{PatchIssueFieldPaths.Priority}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, AllowEmpty = false, ValueType = typeof(int) },
            new PatchDefinition() { PatchType = "Project", BasePath = $"/{PatchIssueFieldPaths.Project}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "ResponsibleDepartment", BasePath = $"/{PatchIssueFieldPaths.ResponsibleDepartment}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "Severity", BasePath = $"/{PatchIssueFieldPaths.Severity}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },
            new PatchDefinition() { PatchType = "Substatus", BasePath = $"/{PatchIssueFieldPaths.Substatus}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(int?) },

            // Custom Records
            new PatchDefinition()
            {
                PatchType = "CustomRecordField1",
                BasePath = $"/{PatchIssueFieldPaths.CustomRecordField1}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string)
            },
            new PatchDefinition()
            {
                PatchType = "CustomRecordField2",
                BasePath = $"/{PatchIssueFieldPaths.CustomRecordField2}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string)
            },
            new PatchDefinition()
            {
                PatchType = "CustomRecordField3",
                BasePath = $"/{PatchIssueFieldPaths.CustomRecordField3}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string)
            },
            new PatchDefinition()
            {
                PatchType = "CustomRecordField4",
                BasePath = $"/{PatchIssueFieldPaths.CustomRecordField4}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string)
            },
            new PatchDefinition()
            {
                PatchType = "CustomRecordField5",
                BasePath = $"/{PatchIssueFieldPaths.CustomRecordField5}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string)
            },

            // Notes
            new PatchDefinition() { PatchType = "Note", BasePath = $"/{PatchIssueFieldPaths.Note}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Add }, AllowEmpty = false, ValueType = typeof(string) },

            // User Defined (lists)
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.Text}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.Text}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.LargeText}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.LargeText}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.List}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.List}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(int?),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.Date}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.Date}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(DateTime?),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.Decimal}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.Decimal}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(double?),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.Number}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.Number}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(int?),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.YesNo}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.YesNo}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(bool?),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.Hyperlink}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.Hyperlink}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace },
                ValueType = typeof(string),
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },

            // User Defined (multiple)
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.AssociatedIssue}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.AssociatedIssue}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Add, PatchOperation.Remove },
                ValueType = typeof(int),
                AllowEmpty = false,
                AllowMultiple = true,
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"{PatchIssueFieldPaths.UserDefined}_{PatchIssueUdFieldPaths.MultiSelect}",
                BasePath = $"/{PatchIssueFieldPaths.UserDefined}/{PatchIssueUdFieldPaths.MultiSelect}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Add, PatchOperation.Remove },
                ValueType = typeof(int),
                AllowEmpty = false,
                AllowMultiple = true,
                Index = new PatchIndex()
                {
                    ValueType = typeof(int)
                }
            },
            new PatchDefinition()
            {
                PatchType = $"Asset",
                BasePath = $"/{PatchIssueFieldPaths.Asset}",
                AllowedOperations = new List<PatchOperation>() { PatchOperation.Add, PatchOperation.Remove },
                ValueType = typeof(int),
                AllowEmpty = false,
                AllowMultiple = true
            },

            new PatchDefinition() { PatchType = "IsFirstCallResolution", BasePath = $"/{PatchIssueFieldPaths.IsFirstCallResolution}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(bool) },
            new PatchDefinition() { PatchType = "FirstResponseTime", BasePath = $"/{PatchIssueFieldPaths.FirstResponseTime}", AllowedOperations = new List<PatchOperation>() { PatchOperation.Replace }, ValueType = typeof(DateTimeOffset?) },
        };
    }
}
