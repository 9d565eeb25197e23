/*
 * Turns a patch of issue fields into audit history entries and saves them through the history
 * wrapper. AuditIssue calls GenerateAuditRequest, which builds one AuditIssueRequest from the
 * base-column updates, a note update and any UDF updates. Along the way it fills a caller-owned
 * list of AuditField values that the helpers add to and that is then made distinct in place. UDF
 * entries take their display name from the pre-patch issue or, failing that, from UDF definitions
 * fetched by id, and list-type values are replaced by the list item's name from the repository.
 * When a substatus rule applies, the substatus change is saved as its own system entry before the
 * main edit entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using AuditIssueRequest = Obverel.Domain.Models.Issue.History.IssueAuditHistory.AuditIssueRequest;

namespace Obverel.Domain.Business.Issues.Update
{
    /// <summary>
    ///     Audits issue field updates
    /// </summary>
    public class IssuePatchAuditor : IIssuePatchAuditor
    {
        /// <summary>
        /// Used for both saves in AuditIssue: the optional substatus-rule entry and the issue-edit
        /// entry.
        /// </summary>
        private readonly Issues.Create.Wrappers.Interfaces.ISaveIssueHistoryWrapper _issueHistoryWrapper;
        /// <summary>
        /// Only used to fetch UDF definitions by id, so UDFs missing from the pre-patch snapshot
        /// can still get a display name.
        /// </summary>
        private readonly IPatchIssueWrappers _patchIssueWrappers;
        /// <summary>
        /// Resolves list item ids to item names for List and MultiSelectList UDF values, with one
        /// search per such update.
        /// </summary>
        private readonly IUdfListItemsRepository _udfListItemsRepository;

        /// <summary>
        ///     Initializes a new instance of the <see cref="IssuePatchAuditor" /> class.
        /// </summary>
        /// <param name="issueHistoryWrapper">The issue history wrapper.</param>
        /// <param name="udfListItemsRepository">The UDF list items repository.</param>
        public IssuePatchAuditor(Create.Wrappers.Interfaces.ISaveIssueHistoryWrapper issueHistoryWrapper,
            IUdfListItemsRepository udfListItemsRepository, IPatchIssueWrappers patchIssueWrappers)
        {
            _issueHistoryWrapper = issueHistoryWrapper;
            _udfListItemsRepository = udfListItemsRepository;
            _patchIssueWrappers = patchIssueWrappers;
        }

        /// <summary>
        /// Only the edit save's response is returned; when hasSubstatusRule is true and a substatus
        /// change is present, the earlier substatus save runs first and its response is not passed
        /// back. With no updates at all, an edit entry is still saved with an empty field list.
        /// </summary>
        public async Task<ServiceLayerResponse> AuditIssue(int issueNumber, IList<FieldUpdate> fieldUpdates,
            ViewIssue issueBeforePatch, IUserIds initiatingUser, bool hasSubstatusRule = false)
        {
            // Filled as a side effect of GenerateAuditRequest and its helpers, and already
            // de-duplicated when it comes back, so the Contains and Remove below act on at most
            // one substatus entry.
            List<AuditField> auditFields = [];

            AuditIssueRequest auditRequest = await GenerateAuditRequest(fieldUpdates, issueBeforePatch, auditFields);

            // Taking the substatus field out of the list keeps the edit entry from recording the
            // same change twice, since it is saved separately here as a rule-driven change.
            if (hasSubstatusRule && auditFields.Contains(AuditField.IssueSubstatusIid))
            {
                auditFields.Remove(AuditField.IssueSubstatusIid);
                // The context names "System" as the initiator, but the real initiatingUser is
                // still handed to the wrapper alongside it.
                AuditRequestContext substatusContext = new(OperationType.ApplySubstatusRule)
                    {IssueIid = issueNumber, InitiatingUserId = "System"};

                // This request carries only the substatus id, copied from the full request, so the
                // rule entry holds nothing else from the patch.
                AuditIssueRequest substatusRequest = new()
                    {SubstatusIid = auditRequest.SubstatusIid};

                // Awaited before the edit entry is saved, so the substatus entry is written first.
                await _issueHistoryWrapper.SaveAuditHistory(substatusContext, substatusRequest, initiatingUser,
                    issueBeforePatch);
            }

            // initiatingUser must not be null here; the null-forgiving operator only silences the
            // compiler warning and does not guard the access.
            AuditRequestContext context = new(OperationType.IssueEdit, auditFields)
                {IssueIid = issueNumber, InitiatingUserId = initiatingUser!.Id};

            return await _issueHistoryWrapper.SaveAuditHistory(context, auditRequest, initiatingUser, issueBeforePatch);
        }

        /// <summary>
        ///     Generates the audit request and adds any missing audit fields when there are udfs involved.
        /// </summary>
        private async Task<AuditIssueRequest> GenerateAuditRequest(IList<FieldUpdate> fieldUpdates,
            ViewIssue issueBeforePatch, List<AuditField> auditFields)
        {
            // Base columns go first, so a Note-category update below can overwrite a note set from
            // a DescriptionAndNote column with category None.
            AuditIssueRequest auditRequest = MapBaseIssueFieldUpdateToAuditRequest(fieldUpdates, auditFields);

            // Only the first Note-category update is used; any later note updates in the same
            // patch are ignored.
            FieldUpdate? noteUpdate = fieldUpdates.FirstOrDefault(x => x.Category == PatchCategory.Note);
            if (noteUpdate != null)
            {
                // A null Value gives a null note, but the Note field is still flagged as changed.
                auditRequest.Note = noteUpdate.Value?.ToString();
                auditFields.Add(AuditField.Note);
            }


            // This call may await repository searches, and it adds UDF audit fields to the same
            // shared list.
            auditRequest.Udfs = await ExtractUdfUpdatesToAuditHistory(fieldUpdates, issueBeforePatch, auditFields);

            // The list is cleared and refilled rather than reassigned, so the caller's reference
            // sees the result. Distinct keeps the order of first occurrence, e.g. [Note, TextUdf,
            // TextUdf] becomes [Note, TextUdf].
            List<AuditField> distinctAuditFields = auditFields.Distinct().ToList();
            auditFields.Clear();
            auditFields.AddRange(distinctAuditFields);

            return auditRequest;
        }

        /// <summary>
        ///     Maps the base issue field updates to the audit request object that is used to calculate and generate the audit
        ///     history.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private static AuditIssueRequest MapBaseIssueFieldUpdateToAuditRequest(IList<FieldUpdate> fieldUpdates,
            List<AuditField> auditFields)
        {
            // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
            AuditIssueRequest auditRequest = new AuditIssueRequest();
            // Only updates with category None or Issue are handled here; note and UDF categories
            // are dealt with by the caller and the UDF helper.
            foreach (FieldUpdate fieldUpdate in fieldUpdates.Where(x => x.Category is PatchCategory.None or PatchCategory.Issue))
            {
                // Each handled column sets one request property and flags one AuditField; several
                // updates to the same column leave the last value and a duplicate flag, which is
                // removed later.
                switch (fieldUpdate.Column)
                {
                    case PatchIssueColumn.AssignedToIid:
                        // The (int?) cast unboxes, so Value must be a boxed int or null; null
                        // becomes 0, and any other boxed type, such as a long, throws
                        // InvalidCastException.
                        auditRequest.AssignedToIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.TargetActionedTo);
                        break;
                    case PatchIssueColumn.NextActionedToIid:
                        auditRequest.NextActionedToIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.NextActionedTo);
                        break;
                    case PatchIssueColumn.SubmittedBy:
                        auditRequest.SubmittedByIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.SubmittedBy);
                        break;
                    case PatchIssueColumn.CauseId:
                        auditRequest.CauseIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Cause);
                        break;
                    case PatchIssueColumn.Class:
                        auditRequest.ClassIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Class);
                        break;
                    case PatchIssueColumn.ConfigItem:
                        auditRequest.ConfigItemIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.ConfigurationItem);
                        break;
                    case PatchIssueColumn.IssueTypeId:
                        auditRequest.IssueTypeIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.IssueType);
                        break;
                    case PatchIssueColumn.Location:
                        auditRequest.LocationIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Location);
                        break;
                    case PatchIssueColumn.Organization:
                        auditRequest.OrganizationIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Organization);
                        break;
                    case PatchIssueColumn.PriorityId:
                        auditRequest.PriorityIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Priority);
                        break;
                    case PatchIssueColumn.ProjectId:
                        auditRequest.ProjectIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Project);
                        break;
                    case PatchIssueColumn.RequiredBy:
                        // A null Value becomes default(DateTime), i.e. DateTime.MinValue, rather
                        // than a missing date; any non-DateTime value throws on the cast.
                        auditRequest.RequiredByDate = ((DateTime?)fieldUpdate.Value).GetValueOrDefault();
                        auditFields.Add(AuditField.RequiredDate);
                        break;
                    case PatchIssueColumn.RespDeptId:
                        auditRequest.RespDeptIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.ResponsibleDepartment);
                        break;
                    case PatchIssueColumn.SeverityId:
                        auditRequest.SeverityIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Severity);
                        break;
                    // AuditIssue checks for this flag to decide whether to split the substatus
                    // change into its own rule entry.
                    case PatchIssueColumn.SubstatusId:
                        auditRequest.SubstatusIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.IssueSubstatusIid);
                        break;
                    case PatchIssueColumn.Solution:
                        auditRequest.SolutionIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.Solution);
                        break;
                    case PatchIssueColumn.SpecFunc1:
                        // Free-text columns keep null as null instead of turning it into an empty
                        // string.
                        auditRequest.SpecFunc1 = fieldUpdate.Value?.ToString();
                        auditFields.Add(AuditField.SpecFunc1);
                        break;
                    case PatchIssueColumn.SpecFunc2:
                        auditRequest.SpecFunc2 = fieldUpdate.Value?.ToString();
                        auditFields.Add(AuditField.SpecFunc2);
                        break;
                    case PatchIssueColumn.SpecFunc3:
                        auditRequest.SpecFunc3 = fieldUpdate.Value?.ToString();
                        auditFields.Add(AuditField.SpecFunc3);
                        break;
                    case PatchIssueColumn.SpecFunc4:
                        auditRequest.SpecFunc4 = fieldUpdate.Value?.ToString();
                        auditFields.Add(AuditField.SpecFunc4);
                        break;
                    case PatchIssueColumn.SpecFunc5:
                        auditRequest.SpecFunc5 = fieldUpdate.Value?.ToString();
                        auditFields.Add(AuditField.SpecFunc5);
                        break;
                    // The IssueDescription column is recorded as the Subject, while the
                    // description body comes from DescriptionAndNote below.
                    case PatchIssueColumn.IssueDescription:
                        auditRequest.Subject = fieldUpdate.Value?.ToString();
                        auditFields.Add(AuditField.Subject);
                        break;
                    case PatchIssueColumn.SubType:
                        auditRequest.SubTypeIid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.SubType);
                        break;
                    case PatchIssueColumn.SubType2:
                        auditRequest.SubType2Iid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.SubType2);
                        break;
                    case PatchIssueColumn.SubType3:
                        auditRequest.SubType3Iid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.SubType3);
                        break;
                    case PatchIssueColumn.SubType4:
                        auditRequest.SubType4Iid = (int?)fieldUpdate.Value ?? 0;
                        auditFields.Add(AuditField.SubType4);
                        break;
                    case PatchIssueColumn.TargetDate:
                        auditRequest.TargetDate = ((DateTime?)fieldUpdate.Value).GetValueOrDefault();
                        auditFields.Add(AuditField.TargetDate);
                        break;
                    // The same column means different things by category: Issue writes the
                    // description, while None, the only other category let through the filter,
                    // writes the note.
                    case PatchIssueColumn.DescriptionAndNote:
                        if (fieldUpdate.Category == PatchCategory.Issue)
                        {
                            auditRequest.Description = fieldUpdate.Value?.ToString();
                            auditFields.Add(AuditField.Description);
                        }
                        else
                        {
                            auditRequest.Note = fieldUpdate.Value?.ToString();
                            auditFields.Add(AuditField.Note);
                        }

                        break;
                    // These columns are accepted but leave no trace in the audit request or the
                    // field list.
                    case PatchIssueColumn.Action:
                    case PatchIssueColumn.Id:
                    case PatchIssueColumn.Date:
                    case PatchIssueColumn.SubmissionDate:
                    case PatchIssueColumn.Urgency:
                    case PatchIssueColumn.CreatedByUser:
                    case PatchIssueColumn.DateCreated:
                    case PatchIssueColumn.CreationMethod:
                    case PatchIssueColumn.CreationSource:
                    case PatchIssueColumn.DateLastUpdated:
                    case PatchIssueColumn.ProbableCause:
                    case PatchIssueColumn.AssetId:
                    case PatchIssueColumn.Company:
                    case PatchIssueColumn.AssignedDate:
                    case PatchIssueColumn.NextActionByDate:
                        break;
                    // Any column not listed above, including enum values added later, makes the
                    // whole audit throw before anything is saved.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return auditRequest;
        }

        /// <summary>
        ///     Extracts any udf audit entries that were passed and returns them while also updating the audit fields list.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private async Task<List<IssueAuditHistoryUdf>> ExtractUdfUpdatesToAuditHistory(IList<FieldUpdate> fieldUpdates,
            ViewIssue issueBeforePatch, List<AuditField> auditFields)
        {
            // Returned as is, possibly empty, and assigned to the request's Udfs.
            List<IssueAuditHistoryUdf> auditUdfs = new List<IssueAuditHistoryUdf>();

            // Exactly these ten categories count as UDF updates; the type switch below covers the
            // same set.
            List<FieldUpdate> udfUpdates = fieldUpdates.Where(x => x.Category is
                    PatchCategory.IssueUdfText
                    or PatchCategory.IssueUdfDate
                    or PatchCategory.IssueUdfDecimal
                    or PatchCategory.IssueUdfHyperlink
                    or PatchCategory.IssueUdfInteger
                    or PatchCategory.IssueUdfList
                    or PatchCategory.IssueUdfLongText
                    or PatchCategory.IssueUdfAssociatedIssue
                    or PatchCategory.IssueUdfYesNo
                    or PatchCategory.IssueUdfMultiSelectList)
                .ToList();

            // Returning early skips the definitions lookup when the patch has no UDF changes.
            if (!udfUpdates.Any())
            {
                return auditUdfs;
            }

            // Indexes are parsed through ToString, so both a boxed int and a numeric string work;
            // null or non-numeric indexes are dropped. For example "12", 12 and "x" give [12].
            List<int> udfIds = udfUpdates.Select(x => x.Index)
                .Select(i => int.TryParse(i?.ToString(), out int parsed) ? parsed : (int?)null)
                .Where(x => x.HasValue)
                .Select(x => x!.Value)
                .Distinct()
                .ToList();

            IEnumerable<UdfDefinition> udfDefinitions = await _patchIssueWrappers.GetUdfDefinitions(udfIds);

            // ToDictionary throws ArgumentException if the returned definitions contain the same
            // Id twice.
            Dictionary<int, string> udfDisplayNames = udfDefinitions.ToDictionary(x => x.Id, x => x.DisplayName);

            foreach (FieldUpdate udfUpdate in udfUpdates)
            {
                UdfType type;

                // Maps the patch category to a UDF type and its audit field; Note and Issue can't
                // reach here because of the filter above, but they fall into the throwing default
                // anyway.
                switch (udfUpdate.Category)
                {
                    case PatchCategory.IssueUdfText:
                        type = UdfType.Text;
                        auditFields.Add(AuditField.TextUdf);
                        break;
                    case PatchCategory.IssueUdfLongText:
                        type = UdfType.LongText;
                        auditFields.Add(AuditField.LongTextUdf);
                        break;
                    case PatchCategory.IssueUdfHyperlink:
                        type = UdfType.HyperLink;
                        auditFields.Add(AuditField.HyperLinkUdf);
                        break;
                    case PatchCategory.IssueUdfInteger:
                        type = UdfType.Number;
                        auditFields.Add(AuditField.NumberUdf);
                        break;
                    case PatchCategory.IssueUdfDecimal:
                        type = UdfType.Decimal;
                        auditFields.Add(AuditField.DecimalUdf);
                        break;
                    case PatchCategory.IssueUdfYesNo:
                        type = UdfType.YesNo;
                        auditFields.Add(AuditField.YesNoUdf);
                        break;
                    case PatchCategory.IssueUdfDate:
                        type = UdfType.Date;
                        auditFields.Add(AuditField.DateUdf);
                        break;
                    case PatchCategory.IssueUdfList:
                        type = UdfType.List;
                        auditFields.Add(AuditField.ListUdf);
                        break;
                    case PatchCategory.IssueUdfAssociatedIssue:
                        type = UdfType.AssociatedIssue;
                        auditFields.Add(AuditField.AssociatedIssueUdf);
                        break;
                    case PatchCategory.IssueUdfMultiSelectList:
                        type = UdfType.MultiSelectList;
                        auditFields.Add(AuditField.MultiSelectListUdf);
                        break;
                    case PatchCategory.Note:
                    case PatchCategory.Issue:
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // An index that is missing or not numeric leaves udfId at 0, and the name lookups
                // and the audit entry then use 0.
                int udfId = 0;
                if (udfUpdate.Index != null && int.TryParse(udfUpdate.Index.ToString(), out int parsedId))
                {
                    udfId = parsedId;
                }

                // The name from the pre-patch issue wins; the definitions fetched above are only a
                // fallback when that is missing or empty.
                string displayName = string.Empty;
                // Without a pre-patch snapshot or its UDF collections, the name can only come from
                // the definitions.
                if (issueBeforePatch?.Udfs != null)
                {
                    Udf? existingUdf = null;

                    // Each type is looked up in its own typed collection of the snapshot, so a UDF
                    // id is only matched within the same type. There is no default case, so any
                    // other type leaves existingUdf null.
                    switch (type)
                    {
                        case UdfType.Text:
                            existingUdf = issueBeforePatch.Udfs.Text.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.LongText:
                            existingUdf = issueBeforePatch.Udfs.LargeText.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.List:
                            existingUdf = issueBeforePatch.Udfs.List.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.Date:
                            existingUdf = issueBeforePatch.Udfs.Date.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.Decimal:
                            existingUdf = issueBeforePatch.Udfs.Decimal.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.Number:
                            existingUdf = issueBeforePatch.Udfs.Number.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.YesNo:
                            existingUdf = issueBeforePatch.Udfs.YesNo.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.HyperLink:
                            existingUdf = issueBeforePatch.Udfs.Hyperlink.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.AssociatedIssue:
                            existingUdf = issueBeforePatch.Udfs.AssociatedIssue.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                        case UdfType.MultiSelectList:
                            existingUdf = issueBeforePatch.Udfs.MultiSelectList.FirstOrDefault(u => u.UdfId == udfId);
                            break;
                    }

                    displayName = existingUdf?.Name ?? string.Empty;
                }

                // If neither source has a name, the entry is saved with an empty display name.
                if (string.IsNullOrEmpty(displayName) && udfDisplayNames.TryGetValue(udfId, out string? defDisplayName))
                {
                    displayName = defDisplayName;
                }

                // The generic string form is computed first and then replaced for list types when
                // an item name can be found.
                string value = MapUdfValue(type, udfUpdate.Value);

                // List values are item ids, so they are resolved to the item's name. If the value
                // isn't a single integer, e.g. a comma-joined multi-select string, or no item
                // matches, the mapped string is kept.
                if (type is UdfType.MultiSelectList or UdfType.List)
                {
                    if (udfUpdate.Value != null && int.TryParse(udfUpdate.Value.ToString(), out int listItemId))
                    {
                        // The search filters by item Iid, and only the first returned item's Name
                        // is used.
                        Paged<Domain.Models.UserDefinedFields.Issue.ListItems.ViewUdfListItem> listOption =
                            await _udfListItemsRepository.Search(new AdvancedUdfListItemRootFilter
                            {
                                Filter = new UdfListItemFilter { Iid = listItemId }
                            });

                        if (listOption.Items.Any())
                        {
                            value = listOption.Items.First().Name;
                        }
                    }
                }

                // Operation is copied unchanged from the update, so the audit entry records what
                // kind of UDF change was requested.
                auditUdfs.Add(new IssueAuditHistoryUdf
                {
                    UdfId = udfId,
                    UdfDisplayName = displayName,
                    Type = type,
                    Value = value,
                    Operation = udfUpdate.Operation
                });
            }

            return auditUdfs;
        }

        /// <exception cref="ArgumentOutOfRangeException"></exception>
        // ReSharper disable once SwitchExpressionHandlesSomeKnownEnumValuesWithExceptionInDefault
        private static string MapUdfValue(UdfType type, object? value)
        {
            // A null value is recorded as an empty string, whatever the UDF type.
            if (value == null)
            {
                return string.Empty;
            }

            // Only two cases reformat: a bool YesNo becomes "Yes" or "No", and a DateTime Date is
            // written as a four-digit year, two-digit month and day joined by hyphens. Every other
            // value uses ToString, and any type not listed throws ArgumentOutOfRangeException.
            return type switch
            {
                UdfType.YesNo when value is bool b => b ? "Yes" : "No",
                UdfType.Date when value is DateTime dt => dt.ToString("yyyy-MM-dd"),
                UdfType.Date => value.ToString(),
                UdfType.YesNo => value.ToString(),
                UdfType.Text => value.ToString(),
                UdfType.LongText => value.ToString(),
                UdfType.List => value.ToString(),
                UdfType.Decimal => value.ToString(),
                UdfType.Number => value.ToString(),
                UdfType.HyperLink => value.ToString(),
                UdfType.AssociatedIssue => value.ToString(),
                UdfType.MultiSelectList => value.ToString(),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
        }
    }
}
