/*
 * Turns a before-and-after snapshot of an issue's auditable fields into a list of
 * GenericIssueAudit history entries, one for each requested field whose value changed.
 * BuildAuditsFromFields walks the requested fields and looks each one up in a static configuration
 * table. User-defined fields are sent to a separate per-UdfId diff; every other field is read as
 * text through its configured selector. A change counts as added, removed or changed depending on
 * which side is empty. The matching factory then stamps the issue number, the acting user, both
 * values and a translated display label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Common;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.History;

/// <summary>
/// The only instance members are the two injected services and the two methods that use them. The
/// configuration table, the factories and all UDF helpers are static.
/// </summary>
public class AuditFactoryInteractor : IAuditFactoryInteractor
{
    private readonly ILogger<AuditFactoryInteractor> _logger;
    private readonly ILabelTranslator _labelTranslator;
    /// <summary>
    /// Written in place of the empty side of an added or removed entry, so the history shows
    /// '(blank)' → 'High' rather than an empty old value.
    /// </summary>
    private const string _blankValue = "(blank)";

    public AuditFactoryInteractor(ILogger<AuditFactoryInteractor> logger, ILabelTranslator labelTranslator)
    {
        _logger = logger;
        _labelTranslator = labelTranslator;
    }

    /// <summary>
    /// Produces entries only for fields listed in requestContext.FieldsToAudit. Any other
    /// difference between the two snapshots is ignored.
    /// </summary>
    public async Task<ServiceLayerResponse<IEnumerable<GenericIssueAudit>>> BuildAuditsFromFields(
        ViewAuditableFields oldFields,
        ViewAuditableFields newFields,
        AuditRequestContext requestContext)
    {
        var response = new ServiceLayerResponse<IEnumerable<GenericIssueAudit>>();
        _logger.LogTrace("Building audits for issue: {IssueNbr}", requestContext.IssueIid);

        try
        {
            // Awaited once, before the loop, because CreateAuditForField later calls
            // TranslateLabels on display templates such as '{custom.issue.label} Assigned'. UDF
            // display names never go through the translator.
            await _labelTranslator.SetupTranslations();
            var audits = new List<GenericIssueAudit>();
            
            // Fields are processed in the order given and the output keeps that order. A field
            // listed twice is audited twice.
            foreach (var field in requestContext.FieldsToAudit)
            {
                // Get field configuration; skip fields without audit support
                if (!_auditFieldConfigurations.TryGetValue(field, out var config))
                {
                    // An unconfigured field is logged and skipped rather than failing the whole
                    // batch.
                    _logger.LogWarning("No audit configuration found for field: {Field}", field);
                    continue;
                }
                
                // Handle UDF fields specially
                if (IsUdfField(field))
                {
                    // This branch must stay ahead of GetOldAndNewValues. The UDF rows in the table
                    // set only FieldId, so their ValueSelector and factories are null and would
                    // throw if they were called.
                    ProcessUdfField(oldFields, newFields, requestContext, field, audits);
                    continue;
                }
                
                // Null selector results come back as empty strings, so a null value and an empty
                // value compare equal below and produce no entry.
                var values = GetOldAndNewValues(config.ValueSelector, oldFields, newFields);
                
                // Skip if no change for this field
                if (values.Old == values.New)
                {
                    // The string comparison is ordinal and case-sensitive, so 'abc' becoming 'ABC'
                    // is recorded as a change.
                    continue;
                }
                
                // Create audit entry based on field-specific logic
                var audit = CreateAuditForField(config, values, requestContext);
                
                if (audit != null)
                {
                    audits.Add(audit);
                }
            }

            // Reached only when every field succeeded. The list is empty when nothing changed.
            return response.SetData(audits);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, 
                "Error occurred while generating audits: Operation {Operation}, Issue: {IssueNbr}  ", 
                "OperationType", 
                "IssueIid");
            // Any exception from a selector, factory, translator or UDF type mapping ends the
            // whole call here. Entries collected before the failure are discarded, and the
            // response never receives data.
            return response.AddInfo<Failure>("Error occurred while generating audits");
        }
    }

    /// <summary>
    /// Diffs the UDFs of one type in one of two modes. If any new UDF carries a patch Operation,
    /// the new list is read as a set of deltas. Otherwise both lists are treated as full snapshots
    /// and compared by UdfId.
    /// </summary>
    private static void ProcessUdfField(
        ViewAuditableFields oldFields,
        ViewAuditableFields newFields,
        AuditRequestContext requestContext,
        AuditField field,
        List<GenericIssueAudit> audits)
    {
        var udfType = MapAuditFieldToUdfType(field);
        
        // A null Udfs collection on either side counts as no UDFs, so every matching entry on the
        // other side becomes an addition or a removal.
        var oldUdfs = oldFields.Udfs?
            .Where(u => u.Type == udfType)
            .ToList() ?? [];
            
        var newUdfs = newFields.Udfs?
            .Where(u => u.Type == udfType)
            .ToList() ?? [];

        // One entry with an Operation is enough to switch the whole type to delta mode.
        if (newUdfs.Any(u => u.Operation.HasValue))
        {
            ProcessUdfDeltas(requestContext, audits, oldUdfs, newUdfs);
            return;
        }

        // Union keeps each UdfId once: old ids come first, then new ids not already seen. That
        // order decides the order of the resulting entries.
        var allUniqueUdfs = oldUdfs.Select(u => u.UdfId).Union(newUdfs.Select(u => u.UdfId));
        GenerateUdfAuditEntries(requestContext, audits, allUniqueUdfs, oldUdfs, newUdfs);
    }

    /// <summary>
    /// Turns each operation-tagged new entry into at most one audit. It pairs the entry with an old
    /// entry according to the operation and leaves the empty-value and equality checks to
    /// GenerateUdfAuditEntry.
    /// </summary>
    private static void ProcessUdfDeltas(
        AuditRequestContext requestContext,
        List<GenericIssueAudit> audits,
        List<IssueAuditHistoryUdf> oldUdfs,
        List<IssueAuditHistoryUdf> newUdfs)
    {
        foreach (var newUdf in newUdfs)
        {
            // In delta mode, entries without an Operation produce no audit even if their value
            // differs from the old list.
            if (!newUdf.Operation.HasValue) continue;

            IssueAuditHistoryUdf? oldUdf;
            // Operation values other than Add, Remove and Replace fall through the switch and
            // write nothing.
            switch (newUdf.Operation.Value)
            {
                case PatchOperation.Add:
                    // The old side is null, so this becomes an addition unless the new value is
                    // empty, in which case GenerateUdfAuditEntry writes nothing.
                    GenerateUdfAuditEntry(requestContext, audits, null, newUdf);
                    break;
                case PatchOperation.Remove:
                    // Matching on both UdfId and Value picks out one value of a field that holds
                    // several. If no old entry matches, the new entry itself is used as the old
                    // side, so the removed value is still recorded.
                    oldUdf = oldUdfs.FirstOrDefault(u => u.UdfId == newUdf.UdfId && u.Value == newUdf.Value);
                    GenerateUdfAuditEntry(requestContext, audits, oldUdf ?? newUdf, null);
                    break;
                case PatchOperation.Replace:
                    // Matches on UdfId only and takes the first hit. With several old entries for
                    // one id, the first is the one compared; with none, the change is recorded as
                    // an addition.
                    oldUdf = oldUdfs.FirstOrDefault(u => u.UdfId == newUdf.UdfId);
                    GenerateUdfAuditEntry(requestContext, audits, oldUdf, newUdf);
                    break;
            }
        }
    }

    /// <summary>
    /// Snapshot diff: for each id, the first old entry and the first new entry with that id are
    /// paired. Example: old {7:'A'} and new {7:'B', 9:'C'} give ids 7 and 9. Id 7 becomes Changed
    /// 'A'→'B'; id 9 becomes Added, shown as '(blank)'→'C'.
    /// </summary>
    private static void GenerateUdfAuditEntries(
        AuditRequestContext requestContext,
        List<GenericIssueAudit> audits,
        IEnumerable<int> allUniqueUdfs,
        List<IssueAuditHistoryUdf> oldUdfs,
        List<IssueAuditHistoryUdf> newUdfs)
    {
        foreach (var udf in allUniqueUdfs)
        {
            // If an id appears more than once on a side, only its first entry takes part in the
            // comparison.
            var oldUdf = oldUdfs.FirstOrDefault(u => u.UdfId == udf);
            var newUdf = newUdfs.FirstOrDefault(u => u.UdfId == udf);
            
            GenerateUdfAuditEntry(requestContext, audits, oldUdf, newUdf);
        }
    }

    private static void GenerateUdfAuditEntry(
        AuditRequestContext requestContext,
        List<GenericIssueAudit> audits,
        IssueAuditHistoryUdf? oldUdf,
        IssueAuditHistoryUdf? newUdf)
    {
        // A missing entry and a null value both become empty, which DetermineAuditAction reads as
        // absent.
        var oldValue = oldUdf?.Value ?? string.Empty;
        var newValue = newUdf?.Value ?? string.Empty;
        
        // Skips unchanged values, including the case where both sides are empty; otherwise that
        // case would be classified as Added.
        if (oldValue == newValue)
        {
            return;
        }
        
        // Prefers the new entry's metadata and falls back to the old entry, which is the only one
        // present for a removal.
        var udfDisplayName = newUdf?.UdfDisplayName ?? oldUdf?.UdfDisplayName ?? string.Empty;
        // The UDF's own Type, not the requested AuditField, decides the AuditField stamped on the
        // entry.
        var udfType = newUdf?.Type ?? oldUdf?.Type ?? UdfType.Text;
        
        var audit = CreateAuditForUdf(
            new OldAndNewValue { Old = oldValue, New = newValue },
            udfDisplayName,
            requestContext,
            udfType);
            
        if (audit != null) audits.Add(audit);
    }

    /// <summary>
    /// Uses the same added/removed/changed split as standard fields but without the configuration
    /// table. The label is the UDF display name followed by the action's enum name, for example
    /// 'Colour Added', and it is not translated.
    /// </summary>
    private static GenericIssueAudit CreateAuditForUdf(
        OldAndNewValue values,
        string displayName,
        AuditRequestContext requestContext,
        Obverel.Domain.Models.UserDefinedFields.UdfType udfType)
    {
        var action = DetermineAuditAction(values);
        // The AuditAction enum name is interpolated here, so renaming an enum member changes the
        // stored history text.
        var typeDisplay = $"{displayName} {action}";

        var audit = action switch
        {
            AuditAction.Added => BuildAddedAudit(requestContext, values.Old, values.New, typeDisplay),
            AuditAction.Removed => BuildRemovedAudit(requestContext, values.Old, values.New, typeDisplay),
            AuditAction.Changed => BuildChangedAudit(requestContext, values.Old, values.New, typeDisplay),
            _ => throw new ArgumentException($"Unknown audit action: {action}")
        };
        
        // Set after the factory because the shared Build*Audit methods leave AuditField unset.
        audit.AuditField = MapUdfTypeToAuditField(udfType);
        return audit;
    }

    /// <summary>
    /// A UdfType without an arm throws ArgumentException, which reaches the caller as the Failure
    /// response from BuildAuditsFromFields.
    /// </summary>
    private static AuditField MapUdfTypeToAuditField(UdfType udfType) => udfType switch
    {
        UdfType.Text => AuditField.UdfText,
        UdfType.List => AuditField.UdfList,
        UdfType.Date => AuditField.UdfDate,
        UdfType.Integer => AuditField.UdfInteger,
        UdfType.Email => AuditField.UdfEmail,
        UdfType.Url => AuditField.UdfUrl,
        UdfType.LargeText => AuditField.UdfLargeText,
        UdfType.AutoComplete => AuditField.UdfAutoComplete,
        UdfType.MultiSelectList => AuditField.UdfMultiSelectList,
        _ => throw new ArgumentException($"Unknown UdfType: {udfType}")
    };

    /// <summary>
    /// Lists the same ten fields that MapAuditFieldToUdfType maps. Adding a UDF field means
    /// extending both, plus adding a table row so the field passes the configuration lookup.
    /// </summary>
    private static bool IsUdfField(AuditField field) => field is 
        AuditField.UdfText or AuditField.UdfSingleSelectList or AuditField.UdfLargeText or 
        AuditField.UdfList or AuditField.UdfDate or AuditField.UdfInteger or 
        AuditField.UdfEmail or AuditField.UdfUrl or AuditField.UdfAutoComplete or 
        AuditField.UdfMultiSelectList;

    /// <summary>
    /// Filters both UDF lists down to the type being audited. The reverse mapping in
    /// MapUdfTypeToAuditField is applied to each entry afterwards.
    /// </summary>
    private static UdfType MapAuditFieldToUdfType(AuditField field) => field switch
    {
        AuditField.UdfText => UdfType.Text,
        AuditField.UdfSingleSelectList => UdfType.SingleSelectList,
        AuditField.UdfLargeText => UdfType.LargeText,
        AuditField.UdfList => UdfType.List,
        AuditField.UdfDate => UdfType.Date,
        AuditField.UdfInteger => UdfType.Integer,
        AuditField.UdfEmail => UdfType.Email,
        AuditField.UdfUrl => UdfType.Url,
        AuditField.UdfAutoComplete => UdfType.AutoComplete,
        AuditField.UdfMultiSelectList => UdfType.MultiSelectList,
        _ => throw new ArgumentException($"Field {field} is not a UDF field.")
    };

    /// <summary>
    /// Picks the configured factory and display template for the action and translates the template
    /// first. Example: Priority going from '' to 'High' is Added, with label 'Priority Added',
    /// OldValue '(blank)' and NewValue 'High'.
    /// </summary>
    private GenericIssueAudit CreateAuditForField(
        AuditFieldConfiguration config,
        OldAndNewValue values,
        AuditRequestContext requestContext)
    {
        var action = DetermineAuditAction(values);
        _logger.LogDebug("Determined audit action for field: {FieldId} {Action}", config.FieldId, action);
        
        // Each arm passes both raw values. The factory decides whether one side is replaced by
        // '(blank)'.
        var audit = action switch
        {
            AuditAction.Added => config.AddedFactory(requestContext, values.Old, values.New, _labelTranslator.TranslateLabels(config.AddedDisplay)),
            AuditAction.Removed => config.RemovedFactory(requestContext, values.Old, values.New, _labelTranslator.TranslateLabels(config.RemovedDisplay)),
            AuditAction.Changed => config.ChangedFactory(requestContext, values.Old, values.New, _labelTranslator.TranslateLabels(config.ChangedDisplay)),
            _ => throw new ArgumentException($"Unknown audit action: {action}")
        };
        
        // Overrides anything the factory set, tying the entry to the configured field.
        audit.AuditField = config.FieldId;
        return audit;
    }

    /// <summary>
    /// Only emptiness matters: an empty old side means Added, an empty new side means Removed, and
    /// both present means Changed. Callers have already dropped equal pairs, so two empty sides
    /// never arrive here. Whitespace-only strings count as present.
    /// </summary>
    private static AuditAction DetermineAuditAction(OldAndNewValue values)
    {
        if(string.IsNullOrEmpty(values.Old))
        {
            return AuditAction.Added;
        }
        if(string.IsNullOrEmpty(values.New))
        {
            return AuditAction.Removed;
        }
        return AuditAction.Changed;
    }

    private enum AuditAction
    {
        Added,
        Removed,
        Changed
    }

    /// <summary>
    /// One row of the static _auditFieldConfigurations table: three display templates, a selector
    /// that reduces a snapshot to comparable text, and a factory per action. The UDF rows set only
    /// FieldId; they exist so that TryGetValue admits those fields.
    /// </summary>
    private class AuditFieldConfiguration
    {
        public AuditField FieldId { get; set; }
        /// <summary>
        /// Templates may contain {custom…} placeholders resolved by TranslateLabels; plain
        /// templates go through the same call.
        /// </summary>
        public string AddedDisplay { get; set; } = null!;
        public string RemovedDisplay { get; set; } = null!;
        public string ChangedDisplay { get; set; } = null!;
        /// <summary>
        /// Returns the text that is both compared and stored. The location and project selectors
        /// always include the ' - ' separator, the first-call-resolution selector returns one of
        /// two fixed phrases, and the FormatDate selectors always produce text. None of these ever
        /// returns an empty string, so those fields are only ever classified as Changed.
        /// </summary>
        public Func<ViewAuditableFields, string> ValueSelector { get; set; } = null!;
        /// <summary>
        /// Receives the request context, both raw values and the translated label. Every row in the
        /// table assigns one of the three Build*Audit methods below.
        /// </summary>
        public Func<AuditRequestContext, string, string, string, GenericIssueAudit> AddedFactory { get; set; } = null!;
        public Func<AuditRequestContext, string, string, string, GenericIssueAudit> RemovedFactory { get; set; } = null!;
        public Func<AuditRequestContext, string, string, string, GenericIssueAudit> ChangedFactory { get; set; } = null!;
    }
    
    // Pre-compiled audit field configurations, keyed by audited field
    private static readonly Dictionary<AuditField, AuditFieldConfiguration> _auditFieldConfigurations = new()
    {
        [AuditField.AssignedToId] = new()
        {
            FieldId = AuditField.AssignedToId,
            ValueSelector = fields => fields.AssignedToName,
            AddedDisplay = "{custom.issue.label} Assigned",
            RemovedDisplay = "Assigment Removed",
            ChangedDisplay = "Assigment Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.NextActionedToId] = new()
        {
            FieldId = AuditField.NextActionedToId,
            ValueSelector = fields => fields.NextActionedToName,
            AddedDisplay = "{custom.issue.label} Next Actioned",
            RemovedDisplay = "Next Action Removed",
            ChangedDisplay = "Next Action Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.SubmittedById] = new()
        {
            FieldId = AuditField.SubmittedById,
            ValueSelector = fields => fields.SubmittedByName,
            AddedDisplay = "{custom.submitter.label} Added",
            RemovedDisplay = "{custom.submitter.label} Removed",
            ChangedDisplay = "{custom.submitter.label} Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.Cause] = new()
        {
            FieldId = AuditField.Cause,
            ValueSelector = fields => fields.Cause,
            AddedDisplay = "Cause Added",
            RemovedDisplay = "Cause Removed",
            ChangedDisplay = "Cause Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.ClassId] = new()
        {
            FieldId = AuditField.ClassId,
            ValueSelector = fields => fields.Class,
            AddedDisplay = "Class Added",
            RemovedDisplay = "Class Removed",
            ChangedDisplay = "Class Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.ConfigId] = new()
        {
            FieldId = AuditField.ConfigId,
            ValueSelector = fields => fields.ConfigItem,
            AddedDisplay = "Config Item Added",
            RemovedDisplay = "Config Item Removed",
            ChangedDisplay = "Config Item Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.ClosedDate] = new()
        {
            FieldId = AuditField.ClosedDate,
            ValueSelector = fields => FormatDate(fields.ClosedDate),
            AddedDisplay = "Closed Date Changed",
            RemovedDisplay = "Closed Date Changed",
            ChangedDisplay = "Closed Date Changed",
            AddedFactory = BuildChangedAudit,
            RemovedFactory = BuildChangedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.IssueType] = new()
        {
            FieldId = AuditField.IssueType,
            ValueSelector = fields => fields.IssueType,
            AddedDisplay = "{custom.issuetype.label} Added",
            RemovedDisplay = "{custom.issuetype.label} Removed",
            ChangedDisplay = "{custom.issuetype.label} Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.LocationID] = new()
        {
            FieldId = AuditField.LocationID,
            ValueSelector = fields => $"{fields.LocationID} - {fields.LocationName}",
            AddedDisplay = "Location Added",
            RemovedDisplay = "Location Removed",
            ChangedDisplay = "Location Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.OrgID] = new()
        {
            FieldId = AuditField.OrgID,
            ValueSelector = fields => fields.Organization,
            AddedDisplay = "{custom.organization.label} Added",
            RemovedDisplay = "{custom.organization.label} Removed",
            ChangedDisplay = "{custom.organization.label} Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.PriorityId] = new()
        {
            FieldId = AuditField.PriorityId,
            ValueSelector = fields => fields.Priority,
            AddedDisplay = "Priority Added",
            RemovedDisplay = "Priority Removed",
            ChangedDisplay = "Priority Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.ProjectId] = new()
        {
            FieldId = AuditField.ProjectId,
            ValueSelector = fields => $"{fields.ProjectCode} - {fields.ProjectTitle}",
            AddedDisplay = "{custom.projects.label} Added",
            RemovedDisplay = "{custom.projects.label} Removed",
            ChangedDisplay = "{custom.projects.label} Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.RequiredByDate] = new()
        {
            FieldId = AuditField.RequiredByDate,
            ValueSelector = fields => FormatDate(fields.RequiredByDate),
            AddedDisplay = "RequiredBy Date Added",
            RemovedDisplay = "RequiredBy Date Removed",
            ChangedDisplay = "RequiredBy Date Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.RespDeptId] = new()
        {
            FieldId = AuditField.RespDeptId,
            ValueSelector = fields => fields.RespDept,
            AddedDisplay = "Responsible Department Added",
            RemovedDisplay = "Responsible Department Removed",
            ChangedDisplay = "Responsible Department Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.SeverityId] = new()
        {
            FieldId = AuditField.SeverityId,
            ValueSelector = fields => fields.Severity,
            AddedDisplay = "Severity Added",
            RemovedDisplay = "Severity Removed",
            ChangedDisplay = "Severity Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.Solution] = new()
        {
            FieldId = AuditField.Solution,
            ValueSelector = fields => fields.Solution,
            AddedDisplay = "Solution Added",
            RemovedDisplay = "Solution Removed",
            ChangedDisplay = "Solution Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },

        [AuditField.IsFirstCallResolution] = new()
        {
            FieldId = AuditField.IsFirstCallResolution,
            ValueSelector = fields => fields.IsFirstCallResolution ? "First Call Resolution" : "Not First Call Resolution",
            AddedDisplay = "First Call Resolution Added",
            RemovedDisplay = "First Call Resolution Removed",
            ChangedDisplay = "First Call Resolution Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.FirstResponseTime] = new()
        {
            FieldId = AuditField.FirstResponseTime,
            ValueSelector = fields => FormatDate(fields.FirstResponseTime),
            AddedDisplay = "First Response Time Added",
            RemovedDisplay = "First Response Time Removed",
            ChangedDisplay = "First Response Time Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.StatusSetId] = new()
        {
            FieldId = AuditField.StatusSetId,
            ValueSelector = fields => fields.Substatus,
            AddedDisplay = "Substatus Added",
            RemovedDisplay = "Substatus Removed",
            ChangedDisplay = "Substatus Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.Subject] = new()
        {
            FieldId = AuditField.Subject,
            ValueSelector = fields => fields.Subject,
            AddedDisplay = "{custom.subject.label} Added",
            RemovedDisplay = "{custom.subject.label} Removed",
            ChangedDisplay = "{custom.subject.label} Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.SubType] = new()
        {
            FieldId = AuditField.SubType,
            ValueSelector = fields => fields.SubType,
            AddedDisplay = "{custom.issue.label} Subtype Added",
            RemovedDisplay = "{custom.issue.label} Subtype Removed",
            ChangedDisplay = "{custom.issue.label} Subtype Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.SubType2] = new()
        {
            FieldId = AuditField.SubType2,
            ValueSelector = fields => fields.SubType2,
            AddedDisplay = "Subtype2 Added",
            RemovedDisplay = "Subtype2 Removed",
            ChangedDisplay = "Subtype2 Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.SubType3] = new()
        {
            FieldId = AuditField.SubType3,
            ValueSelector = fields => fields.SubType3,
            AddedDisplay = "Subtype3 Added",
            RemovedDisplay = "Subtype3 Removed",
            ChangedDisplay = "Subtype3 Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.SubType4] = new()
        {
            FieldId = AuditField.SubType4,
            ValueSelector = fields => fields.SubType4,
            AddedDisplay = "Subtype4 Added",
            RemovedDisplay = "Subtype4 Removed",
            ChangedDisplay = "Subtype4 Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.TargetDate] = new()
        {
            FieldId = AuditField.TargetDate,
            ValueSelector = fields => FormatDate(fields.TargetDate),
            AddedDisplay = "Target Date Added",
            RemovedDisplay = "Target Date Removed",
            ChangedDisplay = "Target Date Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.CreatedDate] = new()
        {
            FieldId = AuditField.CreatedDate,
            ValueSelector = fields => FormatDate(fields.SubmittedDate),
            AddedDisplay = "Submitted Date",
            RemovedDisplay = "Submitted Date",
            ChangedDisplay = "Submitted Date",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.Task] = new()
        {
            FieldId = AuditField.Task,
            ValueSelector = fields => fields.Task,
            AddedDisplay = "Task Added",
            RemovedDisplay = "Task Removed",
            ChangedDisplay = "Task Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },
        
        [AuditField.Note] = new()
        {
            FieldId = AuditField.Note,
            ValueSelector = fields => fields.Note,
            AddedDisplay = "Note Added",
            RemovedDisplay = "Note Removed",
            ChangedDisplay = "Note Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },

        [AuditField.Description] = new()
        {
            FieldId = AuditField.Description,
            ValueSelector = fields => fields.Description,
            AddedDisplay = "Description Added",
            RemovedDisplay = "Description Removed",
            ChangedDisplay = "Description Changed",
            AddedFactory = BuildAddedAudit,
            RemovedFactory = BuildRemovedAudit,
            ChangedFactory = BuildChangedAudit
        },

        [AuditField.UdfText] = new()
        {
            FieldId = AuditField.UdfText
        },

        [AuditField.UdfSingleSelectList] = new()
        {
            FieldId = AuditField.UdfSingleSelectList
        },

        [AuditField.UdfLargeText] = new()
        {
            FieldId = AuditField.UdfLargeText
        },

        [AuditField.UdfList] = new()
        {
            FieldId = AuditField.UdfList
        },

        [AuditField.UdfDate] = new()
        {
            FieldId = AuditField.UdfDate
        },

        [AuditField.UdfInteger] = new()
        {
            FieldId = AuditField.UdfInteger
        },

        [AuditField.UdfEmail] = new()
        {
            FieldId = AuditField.UdfEmail
        },

        [AuditField.UdfUrl] = new()
        {
            FieldId = AuditField.UdfUrl
        },

        [AuditField.UdfAutoComplete] = new()
        {
            FieldId = AuditField.UdfAutoComplete
        },

        [AuditField.UdfMultiSelectList] = new()
        {
            FieldId = AuditField.UdfMultiSelectList
        }
    };
    
    // Factory methods for common audit patterns
    private static GenericIssueAudit BuildAddedAudit(AuditRequestContext req, string oldValue, string newValue, string typeDisplay) =>
        new()
        {
            IssueNbr = req.IssueIid,
            ModifiedBy = req.InitiatingUserId,
            OldValue = _blankValue,
            NewValue = newValue,
            Type = typeDisplay
        };
    
    /// <summary>
    /// Keeps the old value and writes '(blank)' as the new one; newValue is accepted only to match
    /// the shared factory signature. BuildAddedAudit above does the reverse and ignores oldValue.
    /// </summary>
    private static GenericIssueAudit BuildRemovedAudit(AuditRequestContext req, string oldValue, string newValue, string typeDisplay) =>
        new()
        {
            IssueNbr = req.IssueIid,
            ModifiedBy = req.InitiatingUserId,
            OldValue = oldValue,
            NewValue = _blankValue,
            Type = typeDisplay
        };
    
    /// <summary>
    /// Stores both values unchanged. The ClosedDate row routes all three actions here, so that
    /// field never shows '(blank)'.
    /// </summary>
    private static GenericIssueAudit BuildChangedAudit(AuditRequestContext req, string oldValue, string newValue, string typeDisplay) =>
        new()
        {
            IssueNbr = req.IssueIid,
            ModifiedBy = req.InitiatingUserId,
            OldValue = oldValue,
            NewValue = newValue,
            Type = typeDisplay
        };

    /// <summary>
    /// Runs the same selector on both snapshots and turns null results into empty strings. Equality
    /// checks and DetermineAuditAction therefore treat null and '' alike.
    /// </summary>
    private static OldAndNewValue GetOldAndNewValues(
        Func<ViewAuditableFields, string> selector,
        ViewAuditableFields oldFields,
        ViewAuditableFields? newFields)
    {
        return new()
        {
            Old = selector(oldFields) ?? string.Empty,
            New = selector(newFields!) ?? string.Empty
        };
    }
    
    /// <summary>
    /// The format stops at minutes, so two times that differ only in seconds give equal strings and
    /// no audit entry. No format provider is passed, so the month abbreviation follows the current
    /// culture.
    /// </summary>
    private static string FormatDate(DateTime date) =>
        date.ToString("MMM dd, yyyy HH:mm");

    /// <summary>
    /// Mutable pair passed from the selectors to DetermineAuditAction and the factories. Both
    /// properties are expected to be non-null, which GetOldAndNewValues and GenerateUdfAuditEntry
    /// ensure by substituting empty strings.
    /// </summary>
    private class OldAndNewValue
    {
        public string Old { get; set; } = null!;
        public string New { get; set; } = null!;
    }
}
