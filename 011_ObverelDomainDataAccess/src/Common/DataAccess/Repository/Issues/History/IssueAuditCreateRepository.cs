/*
 * Writes issue audit history rows in bulk and resolves display names for the entities an issue
 * audit refers to. BulkInsertIssueAudits serializes the audits to JSON and inserts them in one
 * OPENJSON statement that returns the new AuditIDs. It then writes the full old and new values of
 * long text fields to a second table keyed by those IDs, while the main rows keep a 50-character
 * preview. GetDisplayValuesForAuditableFields starts from values copied off the request and, for
 * each requested field that has a lookup, runs one SqlKata query and hands the row to a matching
 * setter. The query and setter dictionaries share keys, and ValidateLookupCompleteness reports
 * whether each enum value outside the no-display list has both.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Text.Json;

namespace Obverel.Domain.DataAccess.Repository.Issues.History;

/// <summary>
/// The primary constructor hands the connection and logger to DapperRepository; the _connection,
/// _logger and Compile members used below are not declared here. Instances keep no per-call state,
/// since the fields are constants, a readonly list or static lookups.
/// </summary>
public class IssueAuditCreateRepository(IDbConnection connection, ILogger<IssueAuditCreateRepository> logger)
    : DapperRepository(connection, logger), IIssueAuditCreateRepository
{

    private const string _bulkInsertAuditHistory = """
            INSERT INTO IssueAuditHistory (
                  IssueNbr
                , Type
                , OldValue
                , NewValue
                , ModifiedBy
            )
            OUTPUT INSERTED.AuditID
            SELECT 
                  a.IssueNbr
                , a.Type
                , a.OldValue
                , a.NewValue
                , a.ModifiedBy
            FROM OPENJSON(@json) AS j
            CROSS APPLY OPENJSON(j.[value])
            WITH (
                  IssueNbr   INT           '$.IssueNbr'
                , Type       VARCHAR(100)  '$.Type'
                , OldValue   VARCHAR(1000) '$.OldValue'
                , NewValue   VARCHAR(1000) '$.NewValue'
                , ModifiedBy VARCHAR(50)   '$.ModifiedBy'
            ) AS a
            ORDER BY CAST(j.[key] AS INT)
        """;

    /// <summary>
    /// Inserts one IssueLargeFieldAuditHistory row per object in a flat JSON array of
    /// LargeFieldIssueAudit. FieldValue is VARCHAR(MAX) so the full text fits, and IsNewValue reads
    /// JSON true or false as BIT. No ordering or output is needed, because each object already
    /// carries its AuditID.
    /// </summary>
    private const string _bulkInsertLargeFieldAuditHistory = """
            INSERT INTO IssueLargeFieldAuditHistory (
                  AuditID
                , FieldValue
                , IsNewValue
            )
            SELECT 
                  AuditID
                , FieldValue
                , IsNewValue
            FROM OPENJSON(@json)
            WITH (
                  AuditID      INT           '$.AuditID'
                , FieldValue   VARCHAR(MAX)  '$.FieldValue'
                , IsNewValue   BIT           '$.IsNewValue'
            )
        """;

    /// <summary>
    /// Fields whose values may be too long for the main table. Their OldValue and NewValue are cut
    /// to a 50-character preview there, and the untouched values are written as two rows in the
    /// large-field table.
    /// </summary>
    private readonly List<AuditField> _largeFields =
        [
            AuditField.IssueDescription,
            AuditField.Solution,
            AuditField.DispatchNote,
            AuditField.IssueNote
        ];

    public async Task BulkInsertIssueAudits(IEnumerable<GenericIssueAudit> issueAudits)
    {
        // Materializes the input once, so it is enumerated a single time and index i means the
        // same audit in the truncated copy and in the ID pairing. An empty input returns before
        // any database call.
        var originalAudits = issueAudits.ToList();
        if (!originalAudits.Any()) return;

        // The truncated copy goes to the main table, while originalAudits keeps the full values
        // for the large-field rows.
        var auditsWithTruncatedValues = GetAuditsWithTruncatedValues(originalAudits);

        // One statement covers the whole batch; QueryAsync<int> collects the OUTPUT
        // INSERTED.AuditID values, one per inserted audit.
        var newIds = (await _connection.QueryAsync<int>(_bulkInsertAuditHistory,
            new { json = JsonSerializer.Serialize(auditsWithTruncatedValues) })).ToList();

        // Sorting puts the IDs in ascending order. The pairing below relies on AuditIDs rising in
        // the same order as the ORDER BY inserted the rows, so the smallest ID goes with
        // originalAudits[0].
        newIds.Sort();
        var largeFieldAudits = GenerateLargeFieldIssueAudits(originalAudits, newIds);
        // When no audit touched a large field, the second statement is skipped.
        if (!largeFieldAudits.Any()) return;

        // Each object becomes one row, so a batch with k large-field audits writes 2k rows.
        await _connection.ExecuteAsync(_bulkInsertLargeFieldAuditHistory,
            new { json = JsonSerializer.Serialize(largeFieldAudits) });
    }

    /// <summary>
    /// The copy goes through a JSON round trip because the truncation below assigns to the audit
    /// objects, and the originals must keep their full text for GenerateLargeFieldIssueAudits.
    /// </summary>
    private List<GenericIssueAudit> GetAuditsWithTruncatedValues(List<GenericIssueAudit> originalAudits)
    {
        // Have to do a deep copy.
        var withTruncatedValues = JsonSerializer.Deserialize<List<GenericIssueAudit>>(
            JsonSerializer.Serialize(originalAudits));

        // Only audits of a large field are cut; audits of other fields go to the main table as
        // they are.
        foreach (var audit in withTruncatedValues.Where(audit => _largeFields.Contains(audit.AuditField)))
        {
            audit.OldValue = TruncateIfLong(audit.OldValue);
            audit.NewValue = TruncateIfLong(audit.NewValue);
        }
        return withTruncatedValues;
    }

    /// <summary>
    /// Keeps values of up to 50 characters. A longer value becomes its first 47 characters plus
    /// "...", which is exactly 50 characters. For example, a 120-character note becomes 47
    /// characters and an ellipsis, a 50-character one stays whole, and null or empty comes back
    /// unchanged.
    /// </summary>
    string? TruncateIfLong(string? val)
    {
        if (string.IsNullOrEmpty(val)) return val;
        const int cutoff = 50;
        return val.Length > cutoff ? val[..(cutoff - 3)] + "..." : val;
    }

    /// <summary>
    /// Builds the side-table rows from the untruncated audits. For each audit at index i whose
    /// field is in _largeFields, it adds one row with OldValue and IsNewValue false and one with
    /// NewValue and IsNewValue true, both under auditIds[i]. For audits [Status, IssueNote,
    /// Solution] and IDs [101, 102, 103] it yields four rows: old and new for 102, then old and new
    /// for 103. auditIds needs at least as many entries as audits, or the indexing throws.
    /// </summary>
    private List<LargeFieldIssueAudit> GenerateLargeFieldIssueAudits(List<GenericIssueAudit> audits, List<int> auditIds)
    {
        var res = new List<LargeFieldIssueAudit>();

        for (var i = 0; i < audits.Count; i++)
        {
            var audit = audits[i];
            if (_largeFields.Contains(audit.AuditField))
            {
                var auditId = auditIds[i];
                // Both rows are added even when a value is null, in which case FieldValue goes in
                // as NULL.
                res.Add(new LargeFieldIssueAudit
                {
                    AuditID = auditId,
                    FieldValue = audit.OldValue,
                    IsNewValue = false
                });
                res.Add(new LargeFieldIssueAudit
                {
                    AuditID = auditId,
                    FieldValue = audit.NewValue,
                    IsNewValue = true
                });
            }
        }
        return res;
    }

    /// <summary>
    /// Fields the display lookup skips outright, so they need no entry in either dictionary below;
    /// ValidateLookupCompleteness subtracts this list from the enum. Some of their values come from
    /// the request in InitializeFieldsThatHaveNoDisplayValue. Others, such as Status, Attachments
    /// or BillingTime, get nothing from this class.
    /// </summary>
    private static readonly IList<AuditField> _auditFieldsWithNoDisplayValues =
        [
            AuditField.SpecFunc1,
            AuditField.SpecFunc2,
            AuditField.SpecFunc3,
            AuditField.SpecFunc4,
            AuditField.SpecFunc5,
            AuditField.IssueSubject,
            AuditField.IssueDescription,
            AuditField.IssueNote,
            AuditField.DateClosed,
            AuditField.RequiredBy,
            AuditField.DateSubmitted,
            AuditField.DateStarted,
            AuditField.Status,
            AuditField.Source,
            AuditField.DateTarget,
            AuditField.ActiveTaskList,
            AuditField.DispatchNote,
            AuditField.UDFs,
            AuditField.Attachments,
            AuditField.LinkedIssues,
            AuditField.Notifications,
            AuditField.Assets,
            AuditField.ParentIssue,
            AuditField.KnowledgeBase,
            AuditField.BillingTime
        ];

    /// <summary>
    /// Maps each looked-up field to a static builder of a single-row query on the request's id for
    /// that field. Its keys must match those of _displayValueSetterLookup, because a field present
    /// in one and absent from the other is skipped with a warning.
    /// </summary>
    private static readonly IDictionary<AuditField, Func<AuditIssueRequest, Query>> _displayValueQueryLookup =
        new Dictionary<AuditField, Func<AuditIssueRequest, Query>>
        {
            { AuditField.AssignedTo, BuildAssignedToQuery },
            { AuditField.NextActionedTo, BuildNextActionedToQuery },
            { AuditField.SubmittedBy, BuildSubmitterQuery },
            { AuditField.Cause, BuildCauseQuery },
            { AuditField.Class, BuildClassQuery },
            { AuditField.ConfigItem, BuildConfigItemQuery },
            { AuditField.IssueType, BuildIssueTypeQuery },
            { AuditField.Location, BuildLocationQuery },
            { AuditField.Organization, BuildOrganizationQuery },
            { AuditField.Priority, BuildPriorityQuery },
            { AuditField.ProjectCode, BuildProjectQuery },
            { AuditField.RespDept, BuildResponsibleDepartmentQuery },
            { AuditField.Severity, BuildSeverityQuery },
            { AuditField.Solution, BuildSolutionQuery },
            { AuditField.Substatus, BuildSubstatusQuery },
            { AuditField.SubType, BuildSubTypeQuery },
            { AuditField.SubType2, BuildSubType2Query },
            { AuditField.SubType3, BuildSubType3Query },
            { AuditField.SubType4, BuildSubType4Query },
        };

    /// <summary>
    /// The setter factories run once, when the class's statics are initialized. Each returns the
    /// lambda that copies Iid, Id and Name from a looked-up row into the matching
    /// ViewAuditableFields properties. Entry order differs from the query dictionary, which does
    /// not matter for lookups by key.
    /// </summary>
    private static readonly IDictionary<AuditField, Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields>>
        _displayValueSetterLookup =
            new Dictionary<AuditField, Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields>>
            {
                { AuditField.AssignedTo, SetAssignedTo() },
                { AuditField.NextActionedTo, SetNextActionedTo() },
                { AuditField.SubmittedBy, SetSubmittedBy() },
                { AuditField.Cause, SetCause() },
                { AuditField.Class, SetClass() },
                { AuditField.ConfigItem, SetConfigItem() },
                { AuditField.IssueType, SetIssueType() },
                { AuditField.Location, SetLocation() },
                { AuditField.Organization, SetOrganization() },
                { AuditField.Priority, SetPriority() },
                { AuditField.ProjectCode, SetProject() },
                { AuditField.Severity, SetSeverity() },
                { AuditField.Solution, SetSolution() },
                { AuditField.Substatus, SetSubstatus() },
                { AuditField.SubType, SetSubType() },
                { AuditField.SubType2, SetSubType2() },
                { AuditField.SubType3, SetSubType3() },
                { AuditField.SubType4, SetSubType4() },
                { AuditField.RespDept, SetResponsibleDepartment() },
            };

    /// <summary>
    /// Returns a ViewAuditableFields filled from the request's own text and date values, plus a
    /// display name for each requested field that has a lookup. An empty field list returns a blank
    /// object, without even the values copied from the request. Queries run one after another on
    /// the shared connection, one per field, so a repeated field is queried and written again with
    /// the same result.
    /// </summary>
    public async Task<ViewAuditableFields> GetDisplayValuesForAuditableFields(AuditIssueRequest request,
        IEnumerable<AuditField> fields)
    {
        var fieldsList = fields.ToList();
        if (!fieldsList.Any()) return new ViewAuditableFields();

        var fieldsThatHaveNoDisplayValueRetrievalLogic = InitializeFieldsThatHaveNoDisplayValue(request);
        // Fields in the no-display list are skipped without a log entry, unlike fields missing
        // from a dictionary below, which are logged.
        foreach (var field in fieldsList.Where(f => !_auditFieldsWithNoDisplayValues.Contains(f)))
        {
            if (!_displayValueQueryLookup.TryGetValue(field, out var displayValueQueryBuilder))
            {
                _logger.LogWarning("No query builder found for field: {AuditField}", field);
                continue;
            }

            if (!_displayValueSetterLookup.TryGetValue(field, out var resultBuilder))
            {
                _logger.LogWarning("No result builder found for field: {AuditField}", field);
                continue;
            }

            // The builder binds the request's id as a parameter, and Compile turns the SqlKata
            // query into SQL text plus named bindings for Dapper.
            var query = displayValueQueryBuilder(request);
            var sqlResult = Compile(query);

            // Dapper maps the aliased Iid, Id and Name columns onto ReferencedEntityStringId by
            // name; builders that select no Id leave it at its default. When the request holds an
            // id with no matching row, the result is null and the setter is not called, so those
            // properties keep their defaults.
            var displayValue = await _connection.QueryFirstOrDefaultAsync<ReferencedEntityStringId?>(sqlResult.Sql, sqlResult.NamedBindings);
            if(displayValue != null) resultBuilder(field, displayValue, fieldsThatHaveNoDisplayValueRetrievalLogic);
        }
        return fieldsThatHaveNoDisplayValueRetrievalLogic;
    }

    /// <summary>
    /// Copies the request's free-text and date values, turning null strings into empty strings
    /// while dates and Udfs keep their nulls. The lookup loop later adds display values onto this
    /// same object.
    /// </summary>
    private static ViewAuditableFields InitializeFieldsThatHaveNoDisplayValue(AuditIssueRequest request)
    {
        return new ViewAuditableFields
        {
            SpecFunc1 = request.SpecFunc1 ?? "",
            SpecFunc2 = request.SpecFunc2 ?? "",
            SpecFunc3 = request.SpecFunc3 ?? "",
            SpecFunc4 = request.SpecFunc4 ?? "",
            SpecFunc5 = request.SpecFunc5 ?? "",
            Subject = request.Subject ?? "",
            SubmittedDate = request.SubmittedDate,
            Note = request.Note ?? "",
            Description = request.Description ?? "",
            ClosedDate = request.ClosedDate,
            RequiredByDate = request.RequiredByDate,
            TargetDate = request.TargetDate,
            Task = request.Task ?? "",
            Udfs = request.Udfs
        };
    }

    /// <summary>
    /// Each builder below selects one row from its table by the request's id and aliases its
    /// columns to Iid, Id and Name, the names Dapper matches on ReferencedEntityStringId. Tables
    /// that have only an id and a label select no Id. The short table aliases only qualify the
    /// columns.
    /// </summary>
    private static Query BuildAssignedToQuery(AuditIssueRequest request)
    {
        return new Query("Users AS atu") // assignedToUserAlias
            .Select(["atu.UserID AS Id", "atu.UserNbr AS Iid", "atu.DisplayName AS Name"])
            .Where("atu.UserNbr", request.AssignedToIid);
    }

    private static Query BuildNextActionedToQuery(AuditIssueRequest request)
    {
        return new Query("Users AS nau") 
            .Select(["nau.UserID AS Id", "nau.UserNbr AS Iid", "nau.DisplayName AS Name"])
            .Where("nau.UserNbr", request.NextActionedToIid);
    }

    /// <summary>
    /// Selects the same columns as the other user lookups in a different order; Dapper maps by
    /// name, so the order does not matter.
    /// </summary>
    private static Query BuildSubmitterQuery(AuditIssueRequest request)
    {
        return new Query("Users AS sb") 
            .Select(["sb.UserNbr AS Iid", "sb.UserId AS Id", "sb.DisplayName AS Name"])
            .Where("sb.UserNbr", request.SubmittedByIid);
    }

    private static Query BuildCauseQuery(AuditIssueRequest request)
    {
        return new Query("Causes AS c")
            .Select(["c.CauseID AS Iid", "c.Cause AS Name"])
            .Where("c.CauseID", request.CauseIid);
    }

    private static Query BuildClassQuery(AuditIssueRequest request)
    {
        return new Query("Classes AS cl")
            .Select(["cl.ClassID AS Iid", "cl.Class AS Name"])
            .Where("cl.ClassID", request.ClassIid);
    }

    private static Query BuildConfigItemQuery(AuditIssueRequest request)
    {
        return new Query("ConfigItems AS ci")
            .Select(["ci.CIID AS Iid", "ci.CICode AS Name"])
            .Where("ci.CIID", request.ConfigItemIid);
    }

    private static Query BuildIssueTypeQuery(AuditIssueRequest request)
    {
        return new Query("IssueTypes AS it")
            .Select(["it.IssueTypeID AS Iid", "it.IssueType AS Name"])
            .Where("it.IssueTypeID", request.IssueTypeIid);
    }

    /// <summary>
    /// Here the row's IID column is the key matched against the request, while LocationID is
    /// returned as the Id.
    /// </summary>
    private static Query BuildLocationQuery(AuditIssueRequest request)
    {
        return new Query("Locations AS l")
            .Select(["l.IID AS Iid", "l.LocationID AS Id", "l.LocationName AS Name"])
            .Where("l.IID", request.LocationIid);
    }

    private static Query BuildOrganizationQuery(AuditIssueRequest request)
    {
        return new Query("Organizations AS o")
            .Select(["o.OrganizationID AS Iid", "o.OrganizationName AS Name"])
            .Where("o.OrganizationID", request.OrganizationIid);
    }

    private static Query BuildPriorityQuery(AuditIssueRequest request)
    {
        return new Query("Priorities AS p")
            .Select(["p.PriorityID AS Iid", "p.Priority AS Name"])
            .Where("p.PriorityID", request.PriorityIid);
    }

    /// <summary>
    /// ProjectCode comes back as Id, and SetProject stores it in ProjectCode, with ProjectTitle
    /// taken from Name.
    /// </summary>
    private static Query BuildProjectQuery(AuditIssueRequest request)
    {
        return new Query("Projects AS pr")
            .Select(["pr.ProjectID AS Iid", "pr.ProjectCode AS Id", "pr.ProjectTitle AS Name"])
            .Where("pr.ProjectID", request.ProjectIid);
    }

    private static Query BuildResponsibleDepartmentQuery(AuditIssueRequest request)
    {
        return new Query("Departments AS rd")
            .Select(["rd.DepartmentID AS Iid", "rd.DepartmentName AS Name"])
            .Where("rd.DepartmentID", request.RespDeptIid);
    }
    
    private static Query BuildSeverityQuery(AuditIssueRequest request)
    {
        return new Query("ServiceLevelSeverities AS sls")
            .Select(["sls.SeverityID AS Iid", "sls.Severity AS Name"])
            .Where("sls.SeverityID", request.SeverityIid);
    }

    private static Query BuildSolutionQuery(AuditIssueRequest request)
    {
        return new Query("Solutions AS sol")
            .Select(["sol.SolutionID AS Iid", "sol.Solution AS Name"])
            .Where("sol.SolutionID", request.SolutionIid);
    }

    private static Query BuildSubstatusQuery(AuditIssueRequest request)
    {
        return new Query("SubStatus AS ss")
            .Select(["ss.SubStatusID AS Iid", "ss.SubStatus AS Name"])
            .Where("ss.SubStatusID", request.SubstatusIid);
    }

    private static Query BuildSubTypeQuery(AuditIssueRequest request)
    {
        return new Query("IssueSubTypes AS st")
            .Select(["st.IssueSubTypeID AS Iid", "st.IssueSubType AS Name"])
            .Where("st.IssueSubTypeID", request.SubTypeIid);
    }

    private static Query BuildSubType2Query(AuditIssueRequest request)
    {
        return new Query("IssueSubTypes2 AS st2")
            .Select(["st2.IssueSubType2ID AS Iid", "st2.IssueSubType2 AS Name"])
            .Where("st2.IssueSubType2ID", request.SubType2Iid);
    }

    private static Query BuildSubType3Query(AuditIssueRequest request)
    {
        return new Query("IssueSubTypes3 AS st3")
            .Select(["st3.IssueSubType3ID AS Iid", "st3.IssueSubType3 AS Name"])
            .Where("st3.IssueSubType3ID", request.SubType3Iid);
    }

    private static Query BuildSubType4Query(AuditIssueRequest request)
    {
        return new Query("IssueSubTypes4 AS st4")
            .Select(["st4.IssueSubType4ID AS Iid", "st4.IssueSubType4 AS Name"])
            .Where("st4.IssueSubType4ID", request.SubType4Iid);
    }

    /// <summary>
    /// Each factory below returns a lambda that copies one looked-up row into its fields on the
    /// result; the AuditField argument is part of the shared signature. When the row passed is
    /// null, Iid falls back to 0 and the strings to null.
    /// </summary>
    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetAssignedTo()
    {
        return (field, value, result) =>
        {
            result.AssignedToIid = value?.Iid ?? 0;
            result.AssignedToId = value?.Id;
            result.AssignedToName = value?.Name;
        };
    }
    
    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetNextActionedTo()
    {
        return (field, value, result) =>
        {
            result.NextActionedToIid = value?.Iid ?? 0;
            result.NextActionedToId = value?.Id;
            result.NextActionedToName = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSubmittedBy()
    {
        return (field, value, result) =>
        {
            result.SubmittedByIid = value?.Iid ?? 0;
            result.SubmittedById = value?.Id;
            result.SubmittedByName = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetCause()
    {
        return (field, value, result) =>
        {
            result.CauseIid = value?.Iid ?? 0;
            result.Cause = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetClass()
    {
        return (field, value, result) =>
        {
            result.ClassIid = value?.Iid ?? 0;
            result.Class = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetConfigItem()
    {
        return (field, value, result) =>
        {
            result.ConfigItemIid = value?.Iid ?? 0;
            result.ConfigItem = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetIssueType()
    {
        return (field, value, result) =>
        {
            result.IssueTypeIid = value?.Iid ?? 0;
            result.IssueType = value?.Name;
        };
    }

    /// <summary>
    /// Location also stores the Id, as LocationID, because its query returns one.
    /// </summary>
    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetLocation()
    {
        return (field, value, result) =>
        {
            result.LocationIid = value?.Iid ?? 0;
            result.LocationID = value?.Id;
            result.LocationName = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetOrganization()
    {
        return (field, value, result) =>
        {
            result.OrganizationIid = value?.Iid ?? 0;
            result.Organization = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetPriority()
    {
        return (field, value, result) =>
        {
            result.PriorityIid = value?.Iid ?? 0;
            result.Priority = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetProject()
    {
        return (field, value, result) =>
        {
            result.ProjectIid = value?.Iid ?? 0;
            // The project code arrives through the Id column alias set in BuildProjectQuery.
            result.ProjectCode = value?.Id;
            result.ProjectTitle = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetResponsibleDepartment()
    {
        return (field, value, result) =>
        {
            result.RespDeptIid = value?.Iid ?? 0;
            result.RespDept = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSeverity()
    {
        return (field, value, result) =>
        {
            result.SeverityIid = value?.Iid ?? 0;
            result.Severity = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSolution()
    {
        return (field, value, result) =>
        {
            result.SolutionIid = value?.Iid ?? 0;
            result.Solution = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSubstatus()
    {
        return (field, value, result) =>
        {
            result.SubstatusIid = value?.Iid ?? 0;
            result.Substatus = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSubType()
    {
        return (field, value, result) =>
        {
            result.SubTypeIid = value?.Iid ?? 0;
            result.SubType = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSubType2()
    {
        return (field, value, result) =>
        {
            result.SubType2Iid = value?.Iid ?? 0;
            result.SubType2 = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSubType3()
    {
        return (field, value, result) =>
        {
            result.SubType3Iid = value?.Iid ?? 0;
            result.SubType3 = value?.Name;
        };
    }

    private static Action<AuditField, ReferencedEntityStringId?, ViewAuditableFields> SetSubType4()
    {
        return (field, value, result) =>
        {
            result.SubType4Iid = value?.Iid ?? 0;
            result.SubType4 = value?.Name;
        };
    }

    /// <summary>
    /// Returns true when each AuditField value outside _auditFieldsWithNoDisplayValues has both a
    /// query builder and a setter, which is what GetDisplayValuesForAuditableFields needs to avoid
    /// its warn-and-skip path. Adding an enum member means adding it either to the no-display list
    /// or to both dictionaries. Extra dictionary keys are not checked.
    /// </summary>
    public bool ValidateLookupCompleteness()
    {
        // 1. Determine which fields require at least one lookup.
        //    (i.e., exclude text-only fields like Note, etc.)
        var requiredFields = Enum.GetValues<AuditField>()
            .Except(_auditFieldsWithNoDisplayValues)
            .ToList();

        // Except also drops duplicates, so each missing field appears once; only whether the lists
        // are empty is used.
        var missingQueries =  requiredFields
            .Except(_displayValueQueryLookup.Keys)
            .ToList();

        var missingSetters = requiredFields
            .Except(_displayValueSetterLookup.Keys)
            .ToList();

        return !missingQueries.Any() && !missingSetters.Any();
    }
}
