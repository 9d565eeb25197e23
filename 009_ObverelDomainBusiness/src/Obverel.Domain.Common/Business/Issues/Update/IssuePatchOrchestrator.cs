/*
 * Applies a batch of path-based patch operations to one issue and persists the result. The
 * constructor builds a table from path strings to handler methods. ProcessPatchOperations loads a
 * snapshot of the issue and sends each operation through Apply to its handler, which appends
 * FieldUpdate entries to the shared _fieldUpdates list. Inside one transaction, further entries
 * are derived (substatus rule, responsible department), each category is written through the
 * repositories, and the full list goes to the SLA, cascade, history and audit components. After
 * the transaction the issue is reloaded and compared with the snapshot to drive notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Notifications;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Models.Events;
using Obverel.Domain.DataAccess.Models.Projects;
using Obverel.Domain.DataAccess.Repository.Events.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Update.Interfaces;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Notes;
using Obverel.Domain.Models.Patch;
using Obverel.Domain.Models.User;
using Obverel.Domain.Transactions;

namespace Obverel.Domain.Business.Issues.Update
{
    public class IssuePatchOrchestrator : IIssuePatchOrchestrator
    {
        /// <summary>
        /// Snapshot of the issue, loaded at the start of ProcessPatchOperations. Handlers compare
        /// incoming values against it, substatus and department derivation read its state, and it
        /// is the "before" side of the final field comparison.
        /// </summary>
        private ViewIssue _issueBeforePatch;
        /// <summary>
        /// Pending changes built by the handlers and read by every persistence step.
        /// ProcessPatchOperations and its helpers only append to it, and no code in this class
        /// removes entries, so the list holds everything added over the instance's lifetime.
        /// </summary>
        private readonly IList<FieldUpdate> _fieldUpdates = new List<FieldUpdate>();
        /// <summary>
        /// Categories that UpdateUserDefinedFields forwards as user-defined field changes; an
        /// update whose category is not listed here is not sent by that step.
        /// </summary>
        private readonly IList<PatchCategory> _userDefinedFieldCategories = new List<PatchCategory>
        {
            PatchCategory.UDFieldsString,
            PatchCategory.UDFieldsText,
            PatchCategory.UDFieldsList,
            PatchCategory.UDFieldsDate,
            PatchCategory.UDFieldsDecimal,
            PatchCategory.UDFieldsNumeric,
            PatchCategory.UDFieldsBoolean,
            PatchCategory.UDFieldsEmail,
            PatchCategory.UDFieldsChecklist,
            PatchCategory.UDFieldsCurrency
        };

        /// <summary>
        /// Signature shared by every path handler; the second argument is the typed index from
        /// PatchHelpers.ConvertIndex, which only the UDF handlers use.
        /// </summary>
        private delegate void PatchHandler(PatchRequest request, object index);

        /// <summary>
        /// Maps a definition's BasePath string, such as "/" plus a field path name, to its handler;
        /// filled once by DefineHandlers and read by Apply.
        /// </summary>
        private IDictionary<string, PatchHandler> _patchHandlers;
        private readonly ILabelTranslator _labelTranslator;
        private readonly ITransactionManager _transactionManager;
        private readonly IPatchIssueRepository _patchIssueRepository;
        private readonly INoteRepository _noteRepository;
        private readonly IProjectRepository _projectRepository;
        private readonly IEventRepository _eventRepository;
        private readonly IPatchIssueWrappers _patchIssueWrappers;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly IUserRepository _userRepository;
        private readonly ISubstatusRulesRepository _substatusRulesRepository;

        // Step component dependencies
        private readonly IIssuePatchAuditor _auditor;
        private readonly IIssuePatchSlaHandler _slaHandler;
        private readonly IIssuePatchGlobalCascadeHandler _globalCascadeHandler;
        private readonly IIssuePatchHistoryHandler _historyHandler;
        private readonly IIssuePatchNotifier _notifier;
        private readonly IIssueTasksRepository _issueTasksRepository;

        public IssuePatchOrchestrator(
            ILabelTranslator labelTranslator,
            ITransactionManager transactionManager,
            IPatchIssueRepository patchIssueRepository,
            INoteRepository noteRepository,
            IProjectRepository projectRepository,
            IEventRepository eventRepository,
            IPatchIssueWrappers patchIssueWrappers,
            IApplicationParameterInteractor applicationParameterInteractor,
            IUserRepository userRepository,
            ISubstatusRulesRepository substatusRulesRepository,
            IIssuePatchAuditor auditor,
            IIssuePatchSlaHandler slaHandler,
            IIssuePatchGlobalCascadeHandler globalCascadeHandler,
            IIssuePatchHistoryHandler historyHandler,
            IIssuePatchNotifier notifier,
            IIssueTasksRepository issueTasksRepository)
        {
            _labelTranslator = labelTranslator;
            _transactionManager = transactionManager;
            _patchIssueRepository = patchIssueRepository;
            _noteRepository = noteRepository;
            _projectRepository = projectRepository;
            _eventRepository = eventRepository;
            _patchIssueWrappers = patchIssueWrappers;
            _applicationParameterInteractor = applicationParameterInteractor;
            _userRepository = userRepository;
            _substatusRulesRepository = substatusRulesRepository;
            _issueTasksRepository = issueTasksRepository;
            _auditor = auditor;
            _slaHandler = slaHandler;
            _globalCascadeHandler = globalCascadeHandler;
            _historyHandler = historyHandler;
            _notifier = notifier;
            // Must run before any Apply call, because Apply throws NotSupportedException for any
            // path missing from _patchHandlers.
            DefineHandlers();
        }

        private void DefineHandlers()
        {
            // Keys are built as "/" plus the path name so that they match definition.BasePath in
            // Apply; a later assignment to the same key replaces the earlier one.
            _patchHandlers = new Dictionary<string, PatchHandler>();

            // Process Simple Fields
            foreach (var kvp in _simpleHandlers)
            {
                // Copied into a loop-local so that each lambda captures its own config entry
                // rather than a shared variable.
                var handlerConfig = kvp.Value;
                _patchHandlers[kvp.Key] = (request, _) => HandleSimpleField(request, handlerConfig);
            }

            foreach (var kvp in _udfHandlers)
            {
                var handlerConfig = kvp.Value;

                // UDF keys add a second segment, the enum name of the UDF kind, e.g. "/" +
                // UserDefined + "/List"; the per-field UDF id arrives separately as the index.
                _patchHandlers[$"/{PatchIssueFieldPaths.UserDefined}/{kvp.Key}"] = (request, index) => HandleUdfField(request, index, handlerConfig);
            }

            // Process Complex Logic Fields
            _patchHandlers[$"/{PatchIssueFieldPaths.Subject}"] = (request, _) => HandleSubject(request, _);
            // Description is handled below for notes, can't process it in the loop.
            _patchHandlers[$"/{PatchIssueFieldPaths.Description}"] = (request, _) => HandleDescription(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.AssignedToUser}"] = (request, _) => HandleAssignedToUser(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.NextActionUser}"] = (request, _) => HandleNextActionUser(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.Severity}"] = (request, _) => HandleSeverity(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.Substatus}"] = (request, _) => HandleSubstatus(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.Note}"] = (request, _) => HandleNote(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.CustomRecordField1}"] = (request, _) => HandleCustomRecord1(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.CustomRecordField2}"] = (request, _) => HandleCustomRecord2(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.CustomRecordField3}"] = (request, _) => HandleCustomRecord3(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.CustomRecordField4}"] = (request, _) => HandleCustomRecord4(request, _);
            _patchHandlers[$"/{PatchIssueFieldPaths.CustomRecordField5}"] = (request, _) => HandleCustomRecord5(request, _);
        }

        /// <summary>
        /// Runs in three phases: translate every operation into FieldUpdate entries with no writes,
        /// persist and derive inside one transaction, then reload and notify outside it. An unknown
        /// path in any operation throws during the first phase, before the transaction starts, so
        /// nothing is written for the request.
        /// </summary>
        public async Task ProcessPatchOperations(PatchIssueRequest request, IUserIds initiatingUser, CancellationToken cancellationToken)
        {
            int? createdNoteId = null;
            await _labelTranslator.SetupTranslations();
            // This cached snapshot must be loaded before Apply, because the assignee, next-action,
            // severity and substatus handlers read it to skip unchanged values.
            _issueBeforePatch = await _patchIssueWrappers.GetIssueFromCache(request.IssueNumber, initiatingUser);

            foreach (var operation in request.Operations)
            {
                Apply(operation);
            }

            // Every write from here to the audit shares one transaction, and the order matters:
            // the two derivation steps append Issue-category entries that UpdateBaseIssue and the
            // delegated handlers must see.
            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                // Runs before any write so that an automatic substatus lands in the same
                // UpdateBaseIssue call. Its result tells the history and audit steps whether the
                // substatus came from a rule.
                bool hasSubstatusRule = await ApplySubstatusRules(request.IssueNumber, _issueBeforePatch, initiatingUser);

                await CalculateProjectRollupHours(request.IssueNumber);
                await ApplyResponsibleDepartmentForAssignee(_issueBeforePatch);
                await UpdateBaseIssue(request.IssueNumber, initiatingUser);
                await UpdateDescription(request.IssueNumber, initiatingUser);
                await UpdateUserDefinedFields(request.IssueNumber);
                await SaveIssueTasksFromListUdfs(request.IssueNumber, initiatingUser);
                await UpdateAssets(request.IssueNumber);
                // Kept in the outer variable so the note id can reach the notifier after the
                // transaction completes; it stays null when no note was added.
                createdNoteId = await AddNote(request.IssueNumber, initiatingUser);
                await ClearEventReminders(request.IssueNumber, cancellationToken);

                // Delegated lifecycle extensions
                await _slaHandler.ApplySla(request.IssueNumber, _fieldUpdates, _issueBeforePatch);
                await _globalCascadeHandler.ApplyGlobalIssueCascade(request.IssueNumber, _fieldUpdates, initiatingUser);
                await _historyHandler.AddNextActionHistory(request.IssueNumber, _fieldUpdates, initiatingUser);
                await _historyHandler.AddSubstatusHistory(request.IssueNumber, _fieldUpdates, hasSubstatusRule, initiatingUser);
                await _auditor.AuditIssue(request.IssueNumber, _fieldUpdates, _issueBeforePatch, initiatingUser, hasSubstatusRule);
            });

            // Reloaded through GetIssue rather than the cache, so the comparison sees the state
            // after the transaction.
            var updatedIssue = await _patchIssueWrappers.GetIssue(request.IssueNumber, initiatingUser);

            var changedFields = ViewIssueComparer.GetModifiedFields(_issueBeforePatch, updatedIssue).ToList();

            // Suppression is read from the reloaded issue here, whereas SaveIssueTasksFromListUdfs
            // reads the same flag from the snapshot taken before the patch.
            if (!updatedIssue.ShouldSuppressEmailNotifications)
            {
                await _notifier.SendNotifications(request.IssueNumber, createdNoteId, changedFields, initiatingUser, cancellationToken);
            }
        }

        /// <summary>
        /// Adds a substatus chosen by a repository rule, but only when the request did not change
        /// the substatus itself. Example: the issue is at substatus 4, the request reassigns it and
        /// adds a note, and no substatus operation is present. The rule lookup receives 4, true,
        /// false, true and the closed flag. If it returns a rule with SubstatusID 9, a Replace
        /// entry for 9 is appended and true is returned.
        /// </summary>
        private async Task<bool> ApplySubstatusRules(int issueNumber, ViewIssue issueBeforePatch, IUserIds initiatingUser)
        {
            // SingleOrDefault throws InvalidOperationException if two Issue-category SubstatusId
            // entries exist. A substatus operation equal to the current value adds no entry (see
            // HandleSubstatus), so rules can still apply in that case.
            var existingSubstatusUpdate = _fieldUpdates.SingleOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubstatusId);
            bool hasManualUpdate = existingSubstatusUpdate != null;

            if (hasManualUpdate)
            {
                return false;
            }

            var rule = await _substatusRulesRepository.GetApplicableSubstatusRule(
                issueNumber,
                initiatingUser.Id,
                issueBeforePatch.SubStatus?.Iid ?? 0,
                _fieldUpdates.Any(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.AssignedToIid),
                _fieldUpdates.Any(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.NextActionedToIid),
                _fieldUpdates.Any(x => x.Category == PatchCategory.Note),
                !issueBeforePatch.IsOpen
            );

            if (rule == null)
            {
                return false;
            }

            _fieldUpdates.Add(new FieldUpdate(PatchOperation.Replace, PatchIssueColumn.SubstatusId, rule.SubstatusID, PatchCategory.Issue));

            return true;
        }

        /// <summary>
        /// Removes the scheduled event behind a date only when that date is explicitly set to null;
        /// setting a new date leaves the event alone. A due date maps to the Target event subtype
        /// and a reminder date to Req.
        /// </summary>
        private async Task ClearEventReminders(int issueNumber, CancellationToken cancellationToken = default)
        {
            var dueDateUpdate = _fieldUpdates.FirstOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.DueDate);

            if (dueDateUpdate != null && dueDateUpdate.Value is null)
            {
                var eventId = await _eventRepository.GetEventIdForIssue(issueNumber, EventSubType.Target);
                // When the issue has no such event, GetValueOrDefault passes 0 as the id.
                await _eventRepository.DeleteEvent(eventId.GetValueOrDefault(), cancellationToken);
            }

            var remindOnDateUpdate = _fieldUpdates.FirstOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.ReminderDate);

            if (remindOnDateUpdate != null && remindOnDateUpdate.Value is null)
            {
                var eventId = await _eventRepository.GetEventIdForIssue(issueNumber, EventSubType.Req);
                await _eventRepository.DeleteEvent(eventId.GetValueOrDefault(), cancellationToken);
            }
        }

        /// <summary>
        /// Creates at most one note per request and returns its id for notifications. The
        /// AllowHtmlNotes parameter decides the rich-text flag, and the note is always public and
        /// stamped with local server time.
        /// </summary>
        private async Task<int?> AddNote(int issueNumber, IUserIds initiatingUser)
        {
            if (_fieldUpdates.Any(x => x.Category == PatchCategory.Note && x.Value != null))
            {
                var allowHtmlNotes = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                    Globals.ApplicationParameter.AllowHtmlNotes);

                FieldUpdate fieldUpdate = _fieldUpdates.FirstOrDefault(x => x.Category == PatchCategory.Note);

                var note = new Note
                {
                    NoteText = fieldUpdate?.Value.ToString() ?? string.Empty,
                    IssueNumber = issueNumber,
                    CreatedBy = initiatingUser.Id,
                    CreatedDate = DateTime.Now,
                    IsDescription = false,
                    IsRichText = allowHtmlNotes,
                    IsPrivate = false
                };
                return await _noteRepository.Create(note, initiatingUser.Id);
            }

            return null;
        }

        /// <summary>
        /// Forwards every Assets-category entry, which only the Asset path produces, in one
        /// repository call; nothing is called when none exist.
        /// </summary>
        private async Task UpdateAssets(int issueNumber)
        {
            if (_fieldUpdates.Any(x => x.Category == PatchCategory.Assets))
            {
                var changedAssets = _fieldUpdates.Where(x => x.Category == PatchCategory.Assets).ToList();
                await _patchIssueRepository.UpdateAssets(issueNumber, changedAssets);
            }
        }

        /// <summary>
        /// Sends all UDF-category entries together in one call; each entry carries its UDF id in
        /// Index, set by HandleUdfField.
        /// </summary>
        private async Task UpdateUserDefinedFields(int issueNumber)
        {
            if (_fieldUpdates.Any(x => _userDefinedFieldCategories.Contains(x.Category)))
            {
                var changedFields = _fieldUpdates.Where(x => _userDefinedFieldCategories.Contains(x.Category)).ToList();

                await _patchIssueRepository.UpdateUserDefinedFields(issueNumber, changedFields);
            }
        }

        /// <summary>
        /// Collects list-UDF selections that changed and checklist items that were added, and saves
        /// them as issue tasks. It captures the task-availability XML before and after the save so
        /// the repository can send task-available notifications based on the difference.
        /// </summary>
        private async Task SaveIssueTasksFromListUdfs(int issueNumber, IUserIds initiatingUser)
        {
            var tasksListChanges = new List<ChangedListUdf>();

            // Handle List UDFs update
            var listUdfChanges = _fieldUpdates.Where(x => x.Category == PatchCategory.UDFieldsList).ToList();

            foreach (var udf in listUdfChanges)
            {
                // Index holds the UDF id as text, set from the typed index in HandleUdfField;
                // int.Parse throws FormatException if it is not numeric.
                var udFieldsId = int.Parse(udf.Index.ToString() ?? "");

                var current = _issueBeforePatch.Udfs?.List?.FirstOrDefault(u => u.UdfId == udFieldsId);

                // Old value comes from the snapshot, the new one from the patch. Example: a list
                // UDF at item 5 patched to 7 qualifies. Patched to 5 it does not, and patched to
                // null it does not either, since null > 0 is false for a nullable int.
                var id = new ChangedListUdf() { UDFieldsID = udFieldsId, UDFKeyID = 3, OldListItemId = current?.Value?.Id, NewListItemId = udf.Value as int? };

                if (id.NewListItemId > 0 && id.OldListItemId != id.NewListItemId)
                {
                    tasksListChanges.Add(id);
                }
            }

            // Only Add operations on multi-select UDFs count here; other operations on them are
            // still sent by UpdateUserDefinedFields but create no tasks.
            var clearedListUdfs = _fieldUpdates.Where(x => x.Category == PatchCategory.UDFieldsChecklist && x.Operation == PatchOperation.Add).ToList();

            foreach (var udf in clearedListUdfs)
            {
                tasksListChanges.Add(new ChangedListUdf() { UDFieldsID = int.Parse(udf.Index.ToString() ?? ""), UDFKeyID = 10, OldListItemId = null, NewListItemId = udf.Value as int? });
            }

            // Returns early so that the repository and the two XML reads are skipped when no list
            // or checklist change qualifies.
            if (tasksListChanges.Count == 0)
            {
                return;
            }

            // Must be read before SaveIssueTasksFromListUdfs, because it becomes the "before"
            // state for the notification comparison.
            var taskXmlBeforeUpdate = await _issueTasksRepository.GetTaskAvailabilitiesAsXmlString(issueNumber);

            await _patchIssueRepository.SaveIssueTasksFromListUdfs(issueNumber, tasksListChanges, initiatingUser.Id);

            var updatedTaskXml = await _issueTasksRepository.GetTaskAvailabilitiesAsXmlString(issueNumber);

            if (!_issueBeforePatch.ShouldSuppressEmailNotifications)
            {
                await _issueTasksRepository.SendTaskAvailableNotifications(initiatingUser.Id, issueNumber, taskXmlBeforeUpdate, updatedTaskXml);
            }
        }

        private async Task UpdateDescription(int issueNumber, IUserIds initiatingUser)
        {
            // SingleOrDefault throws InvalidOperationException if the request contains two
            // description operations.
            var changedDescription = (_fieldUpdates.SingleOrDefault(x => x.Category == PatchCategory.Description));

            if (changedDescription != null)
            {
                // The encoded text is split into pieces of at most 7000 characters by
                // SplitStringIntoSizedChunks, and the pieces are passed as an array.
                await _patchIssueRepository.UpdateDescription(issueNumber, changedDescription.Value.ToString().SplitStringIntoSizedChunks(7000).ToArray(), initiatingUser.Id);
            }
        }

        private async Task UpdateBaseIssue(int issueNumber, IUserIds initiatingUser)
        {
            // Called even when the list holds no Issue-category entry, in which case an empty list
            // is passed. It includes the substatus and responsible-department entries derived
            // earlier in the transaction.
            await _patchIssueRepository.UpdateBaseIssue(issueNumber, _fieldUpdates.Where(x => x.Category == PatchCategory.Issue).ToList(), initiatingUser.Id);
        }

        /// <summary>
        /// Only acts when the ProjectRollUp parameter is on and the request changes the project. It
        /// runs before UpdateBaseIssue, so the new project id is passed to the repository within
        /// the same transaction but before the issue row is updated.
        /// </summary>
        private async Task CalculateProjectRollupHours(int issueNumber)
        {
            bool isProjectRollUpActive = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.ProjectRollUp);
            // SingleOrDefault throws InvalidOperationException if two project operations are
            // present.
            var newProjectId = _fieldUpdates.SingleOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.ProjectId);

            if (isProjectRollUpActive && newProjectId is not null)
            {
                await _projectRepository.ApplyProjectRollupHours(issueNumber, new ProjectRollup
                {
                    CurrentProjectId = (int)newProjectId.Value,
                    Mode = ProjectRollupMode.Change
                });
            }
        }

        /// <summary>
        /// Fills in the responsible department from the new assignee's department, but only when
        /// every condition holds: the DepartmentRouteRules parameter is on, the assignee changes to
        /// a non-null user, no entry of any category sets RespDeptId, and the issue had no
        /// responsible department. Example: an issue with no department is assigned to user 12,
        /// whose DepartmentId is 3, so a Replace RespDeptId 3 entry is appended.
        /// </summary>
        private async Task ApplyResponsibleDepartmentForAssignee(ViewIssue issueBeforePatch)
        {
            bool isDepartmentRouteRulesEnabled = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.DepartmentRouteRules);

            var assignedTo = _fieldUpdates.SingleOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.AssignedToIid);
            // Uses All across every category, so a RespDeptId entry from the ResponsibleDepartment
            // path, including one that sets it to null, blocks derivation.
            var isResponsibleDepartmentNotChanging = _fieldUpdates.All(x => x.Column != PatchIssueColumn.RespDeptId);
            var isAssignedToNotNull = assignedTo?.Value != null;
            var alreadyHasResponsibleDepartment = issueBeforePatch?.ResponsibleDepartment?.Iid != null;

            if (!isDepartmentRouteRulesEnabled || !isAssignedToNotNull || !isResponsibleDepartmentNotChanging || alreadyHasResponsibleDepartment)
            {
                return;
            }

            var targetUser = await _userRepository.GetByNbr((int)assignedTo!.Value);
            var targetDepartmentId = targetUser?.DepartmentId;

            // A user that is not found, or has no department, adds nothing.
            if (targetDepartmentId.HasValue)
            {
                _fieldUpdates.Add(new FieldUpdate(PatchOperation.Replace, PatchIssueColumn.RespDeptId, targetDepartmentId, PatchCategory.Issue));
            }
        }

        /// <summary>
        /// Resolves the request path against PatchIssueRequest.Definitions, converts any index to
        /// the type the definition declares, and dispatches to the handler registered for the base
        /// path. It throws InvalidOperationException for an unrecognized path and
        /// NotSupportedException for a recognized path with no handler.
        /// </summary>
        private void Apply(PatchRequest request)
        {
            // Handles the basic path validation (e.g. ensures path is recognized)
            if (!PatchHelpers.TryGetDefinition(request, PatchIssueRequest.Definitions, out var definition, out var index))
            {
                throw new InvalidOperationException($"Invalid patch path: {request.Path}");
            }

            var typedIndex = PatchHelpers.ConvertIndex(index, definition.Index?.ValueType);

            if (!_patchHandlers.TryGetValue(definition.BasePath, out var handler))
            {
                throw new NotSupportedException($"No handler registered for path '{definition.BasePath}'.");
            }

            handler(request, typedIndex);
        }

        /// <summary>
        /// Paths that map one request value directly to one column. Extractors that test r.Value
        /// for null allow clearing the field. The others (category, subcategory, issue type,
        /// project, asset, the booleans and SubmittedBy) read the typed value directly. DateClosed
        /// and IsPrivate use the SeverityHistory category, so UpdateBaseIssue does not include
        /// them.
        /// </summary>
        private static readonly Dictionary<string, SimpleHandlerConfig> _simpleHandlers = new()
        {
            { $"/{PatchIssueFieldPaths.Customer}", new SimpleHandlerConfig(PatchIssueColumn.Customer, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.Priority}", new SimpleHandlerConfig(PatchIssueColumn.PriorityId, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.HistoricalEstimatedTimeHours}", new SimpleHandlerConfig(PatchIssueColumn.HistoricalEstimatedTimeHours, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.HistoricalEstimatedTimeMinutes}", new SimpleHandlerConfig(PatchIssueColumn.HistoricalEstimatedTimeMinutes, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.HistoricalActualTimeHours}", new SimpleHandlerConfig(PatchIssueColumn.HistoricalActualTimeHours, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.HistoricalActualTimeMinutes}", new SimpleHandlerConfig(PatchIssueColumn.HistoricalActualTimeMinutes, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.Resolution}", new SimpleHandlerConfig(PatchIssueColumn.Resolution, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.Cause}", new SimpleHandlerConfig(PatchIssueColumn.CauseId, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.ResponsibleDepartment}", new SimpleHandlerConfig(PatchIssueColumn.RespDeptId, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.MailTemplate}", new SimpleHandlerConfig(PatchIssueColumn.MailTemplate, PatchCategory.Issue, r => r.Value == null ? (int?)null : r.IntValue) },
            { $"/{PatchIssueFieldPaths.Category}", new SimpleHandlerConfig(PatchIssueColumn.Category, PatchCategory.Issue, r => r.IntValue) },
            { $"/{PatchIssueFieldPaths.Subcategory}", new SimpleHandlerConfig(PatchIssueColumn.Subcategory, PatchCategory.Issue, r => r.IntValue) },
            { $"/{PatchIssueFieldPaths.IssueType}", new SimpleHandlerConfig(PatchIssueColumn.IssueTypeId, PatchCategory.Issue, r => r.IntValue) },
            { $"/{PatchIssueFieldPaths.Project}", new SimpleHandlerConfig(PatchIssueColumn.ProjectId, PatchCategory.Issue, r => r.IntValue) },
            { $"/{PatchIssueFieldPaths.Asset}", new SimpleHandlerConfig(PatchIssueColumn.AssetId, PatchCategory.Assets, r => r.IntValue) },

            // Date Fields
            { $"/{PatchIssueFieldPaths.DueDate}", new SimpleHandlerConfig(PatchIssueColumn.DueDate, PatchCategory.Issue, r => r.Value == null ? (DateTime?)null : r.DateValue) },
            { $"/{PatchIssueFieldPaths.ReminderOn}", new SimpleHandlerConfig(PatchIssueColumn.ReminderDate, PatchCategory.Issue, r => r.Value == null ? (DateTime?)null : r.DateValue) },
            { $"/{PatchIssueFieldPaths.DateClosed}", new SimpleHandlerConfig(PatchIssueColumn.DateClosed, PatchCategory.SeverityHistory, r => r.Value == null ? (DateTime?)null : r.DateTimeOffsetValue.LocalDateTime) },

            // Boolean Fields
            { $"/{PatchIssueFieldPaths.IsClosed}", new SimpleHandlerConfig(PatchIssueColumn.IsClosed, PatchCategory.Issue, r => r.BoolValue) },
            { $"/{PatchIssueFieldPaths.IsPrivate}", new SimpleHandlerConfig(PatchIssueColumn.IsPrivate, PatchCategory.SeverityHistory, r => r.BoolValue) },

            { $"/{PatchIssueFieldPaths.SubmittedBy}", new SimpleHandlerConfig(PatchIssueColumn.SubmittedBy, PatchCategory.Issue, r => r.StringValue) },
        };

        // Complex handler methods
        private void HandleSimpleField(PatchRequest request, SimpleHandlerConfig config)
        {
            // The extractor returns a boxed value, or null for cleared nullable fields; it is
            // stored on the entry as is.
            object fieldValue = config.ValueExtractor(request);

            _fieldUpdates.Add(new FieldUpdate(request.Op, config.Column, fieldValue, config.Category));
        }

        private void HandleSubject(PatchRequest request, object index)
        {
            // The subject is stored in the IssueDescription column after StringAsHtml encoding,
            // while the issue description itself goes through HandleDescription.
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.IssueDescription, StringAsHtml.Encode(request.StringValue), PatchCategory.Issue));
        }

        /// <summary>
        /// Records a change only if the assignee differs from the snapshot. Nullable equality
        /// treats null and null as equal, so clearing an already empty assignee adds nothing. A
        /// real change adds two entries: the new assignee with the request's operation, and an
        /// AssignedDate set to the local time, always with Replace.
        /// </summary>
        private void HandleAssignedToUser(PatchRequest request, object index)
        {
            int? newUserId = request.Value == null ? (int?)null : request.IntValue;
            int? existingAssignedUserId = _issueBeforePatch.AssignedToUser?.Iid;

            // If they're the same, there's nothing to do.
            if (newUserId == existingAssignedUserId)
            {
                return;
            }

            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.AssignedToIid, newUserId, PatchCategory.Issue));
            _fieldUpdates.Add(new FieldUpdate(PatchOperation.Replace, PatchIssueColumn.AssignedDate, DateTime.Now, PatchCategory.Issue));
        }

        /// <summary>
        /// Follows the same rule as HandleAssignedToUser, but for the next-action user and
        /// NextActionByDate. The NextActionedToIid entry is also what ApplySubstatusRules checks
        /// when reporting a next-action change.
        /// </summary>
        private void HandleNextActionUser(PatchRequest request, object index)
        {
            int? newUserId = request.Value == null ? (int?)null : request.IntValue;
            int? existingOwnershipUserId = _issueBeforePatch.NextActionUser?.Iid;

            // If they're the same, there's nothing to do.
            if (newUserId == existingOwnershipUserId)
            {
                return;
            }

            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.NextActionedToIid, newUserId, PatchCategory.Issue));
            _fieldUpdates.Add(new FieldUpdate(PatchOperation.Replace, PatchIssueColumn.NextActionByDate, DateTime.Now, PatchCategory.Issue));
        }

        /// <summary>
        /// Unchanged severities are skipped. A change goes into the SeverityHistory category, not
        /// Issue, so it is not part of UpdateBaseIssue and only reaches the delegated components.
        /// </summary>
        private void HandleSeverity(PatchRequest request, object index)
        {
            int? newSeverity = request.Value == null ? (int?)null : request.IntValue;
            int? existingSeverityId = _issueBeforePatch.Severity?.Iid;

            if (newSeverity == existingSeverityId)
            {
                return;
            }

            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.SeverityId, request.Value == null ? (int?)null : request.IntValue, PatchCategory.SeverityHistory));
        }

        /// <summary>
        /// Skipping an unchanged value here matters beyond saving a write: with no SubstatusId
        /// entry, ApplySubstatusRules treats the request as having no manual substatus and may
        /// apply a rule.
        /// </summary>
        private void HandleSubstatus(PatchRequest request, object index)
        {
            int? newSubstatus = request.Value == null ? (int?)null : request.IntValue;
            int? existingSubstatusId = _issueBeforePatch.SubStatus?.Iid;

            if (newSubstatus == existingSubstatusId)
            {
                return;
            }

            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.SubstatusId, request.Value == null ? (int?)null : request.IntValue, PatchCategory.Issue));
        }

        /// <summary>
        /// Each of the five custom record handlers writes its own SpecFunc column with
        /// StringAsDoubledApostropheHtml encoding; they differ only in the column.
        /// </summary>
        private void HandleCustomRecord1(PatchRequest request, object index)
        {
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.SpecFunc1, StringAsDoubledApostropheHtml.Encode(request.StringValue), PatchCategory.Issue));
        }

        private void HandleCustomRecord2(PatchRequest request, object index)
        {
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.SpecFunc2, StringAsDoubledApostropheHtml.Encode(request.StringValue), PatchCategory.Issue));
        }

        private void HandleCustomRecord3(PatchRequest request, object index)
        {
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.SpecFunc3, StringAsDoubledApostropheHtml.Encode(request.StringValue), PatchCategory.Issue));
        }

        private void HandleCustomRecord4(PatchRequest request, object index)
        {
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.SpecFunc4, StringAsDoubledApostropheHtml.Encode(request.StringValue), PatchCategory.Issue));
        }

        private void HandleCustomRecord5(PatchRequest request, object index)
        {
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.SpecFunc5, StringAsDoubledApostropheHtml.Encode(request.StringValue), PatchCategory.Issue));
        }

        private void HandleNote(PatchRequest request, object index)
        {
            // Any Note-category entry, even one with a null value, counts as a note change when
            // ApplySubstatusRules looks for notes, but AddNote only creates a note for a non-null
            // value.
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.NoteText, StringAsHtml.Encode(request.StringValue), PatchCategory.Note));
        }

        private void HandleDescription(PatchRequest request, object index)
        {
            // Stored under the NoteText column but in the Description category; UpdateDescription
            // selects by category only, and StringAsHtmlForNotes encoding applies here, not
            // StringAsHtml.
            _fieldUpdates.Add(new FieldUpdate(request.Op, PatchIssueColumn.NoteText, StringAsHtmlForNotes.Encode(request.StringValue), PatchCategory.Description));
        }

        private void HandleUdfField(PatchRequest request, object index, UdfHandlerConfig config)
        {
            object udfValue = config.ValueExtractor(request);
            // The typed index is saved as a string in the entry's Index. It must be non-null
            // because ToString is called on it, and SaveIssueTasksFromListUdfs parses it back to
            // an int for list and checklist UDFs.
            _fieldUpdates.Add(new FieldUpdate(request.Op, config.Column, udfValue, config.Category, index.ToString()));
        }

        /// <summary>
        /// Maps each UDF kind to its value column, category and extractor; DefineHandlers turns
        /// each key into a path ending in the enum name. The email kind shares the UDFieldsString
        /// category with text, but writes the MiscellaneousUdfTypeValue column.
        /// </summary>
        private static readonly Dictionary<PatchIssueUdFieldPaths, UdfHandlerConfig> _udfHandlers = new()
        {
            {
                PatchIssueUdFieldPaths.Text,
                new UdfHandlerConfig(
                    PatchIssueColumn.ValueString,
                    PatchCategory.UDFieldsString,
                    r => r.Value is null ? null : r.StringValue)
            },
            {
                PatchIssueUdFieldPaths.LargeText,
                new UdfHandlerConfig(
                    PatchIssueColumn.ValueString,
                    PatchCategory.UDFieldsText,
                    r => r.Value is null ? null : r.StringValue)
            },
            {
                PatchIssueUdFieldPaths.UdfFieldValueEmail,
                new UdfHandlerConfig(
                    PatchIssueColumn.MiscellaneousUdfTypeValue,
                    PatchCategory.UDFieldsString,
                    r => r.Value is null ? null : r.StringValue)
            },
            {
                PatchIssueUdFieldPaths.List,
                new UdfHandlerConfig(
                    PatchIssueColumn.ValueList,
                    PatchCategory.UDFieldsList,
                    r => r.Value == null ? (int?)null : r.IntValue)
            },
            {
                PatchIssueUdFieldPaths.Date,
                new UdfHandlerConfig(
                    PatchIssueColumn.ValueDate,
                    PatchCategory.UDFieldsDate,
                    r => r.Value == null ? (DateTime?)null : r.DateValue)
            },
            {
                PatchIssueUdFieldPaths.Decimal,
                new UdfHandlerConfig(
                    PatchIssueColumn.ValueDecimal,
                    PatchCategory.UDFieldsDecimal,
                    r => r.Value == null ? (double?)null : r.DoubleValue)
            },
            {
                PatchIssueUdFieldPaths.Number,
                new UdfHandlerConfig(
                    PatchIssueColumn.ValueNumber,
                    PatchCategory.UDFieldsNumeric,
                    r => r.Value == null ? (int?)null : r.IntValue)
            },
            {
                PatchIssueUdFieldPaths.YesNo,
                new UdfHandlerConfig(
                    PatchIssueColumn.ValueYesNo,
                    PatchCategory.UDFieldsBoolean,
                    r => r.Value == null ? (bool?)null : r.BoolValue)
            },
            {
                PatchIssueUdFieldPaths.MultiSelect,
                new UdfHandlerConfig(
                    PatchIssueColumn.UdListItemId,
                    PatchCategory.UDFieldsChecklist,
                    r => r.IntValue)
            },
            {
                PatchIssueUdFieldPaths.UdfFieldValueCurrency,
                new UdfHandlerConfig(
                    PatchIssueColumn.CurrencyUdfTypeValue,
                    PatchCategory.UDFieldsCurrency,
                    r => r.IntValue)
            }
        };

        /// <summary>
        /// Immutable pairing of target column, category and value extractor for one simple path;
        /// instances live in the static _simpleHandlers table and are shared by all orchestrators.
        /// </summary>
        private class SimpleHandlerConfig
        {
            public PatchIssueColumn Column { get; }
            public PatchCategory Category { get; }
            public Func<PatchRequest, object> ValueExtractor { get; }

            public SimpleHandlerConfig(PatchIssueColumn column, PatchCategory category, Func<PatchRequest, object> valueExtractor)
            {
                Column = column;
                Category = category;
                ValueExtractor = valueExtractor;
            }
        }

        /// <summary>
        /// Has the same shape as SimpleHandlerConfig but is used only for UDF paths, where
        /// HandleUdfField also records the field index.
        /// </summary>
        private class UdfHandlerConfig
        {
            public PatchIssueColumn Column { get; }
            public PatchCategory Category { get; }
            public Func<PatchRequest, object> ValueExtractor { get; }

            public UdfHandlerConfig(PatchIssueColumn column, PatchCategory category, Func<PatchRequest, object> valueExtractor)
            {
                Column = column;
                Category = category;
                ValueExtractor = valueExtractor;
            }
        }
    }
}
