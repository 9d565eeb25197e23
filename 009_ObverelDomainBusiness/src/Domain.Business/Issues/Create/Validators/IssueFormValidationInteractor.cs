/*
 * Validates a create-issue request against the form configured for its issue type and returns the
 * problems as ValidationError entries in a ServiceLayerResponse. ValidateFormForIssueType looks up
 * the form id through the repository, loads the form by searching on that id, splits its fields
 * into standard fields and user-defined fields (UDFs), and passes each group to its own static
 * checker. Both checkers report required fields that are missing and filled-in fields that the
 * form does not allow. A standard field counts as present when its predicate in
 * _standardFieldCheckers is true; the property name then links it to a numeric form field id in
 * IssueFormMappings. A UDF counts as present when one of the request's typed UDF lists holds a
 * non-empty value for its id.
 */
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Validators
{
    /// <summary>
    /// Holds no state of its own besides the two injected dependencies, so one instance can
    /// validate any number of requests.
    /// </summary>
    public class IssueFormValidationInteractor(
        ILogger<IssueFormValidationInteractor> logger,
        ICustomScreenRepository customScreenRepository) : IIssueFormValidationInteractor
    {
        private readonly ILogger<IssueFormValidationInteractor> _logger = logger;
        private readonly ICustomScreenRepository _customScreenRepository = customScreenRepository;

        /// <summary>
        /// Checks if the CreateIssue request contains all the required form fields for the issue and that they are valid.
        /// </summary>
        /// <param name="request">The CreateIssue request to validate.</param>
        /// <returns>A ServiceLayerResponse containing validation information.</returns>
        public async Task<ServiceLayerResponse> ValidateFormForIssueType(CreateIssue request)
        {
            // Created before the try block so that the catch block can still return it with an
            // Error entry.
            var response = new ServiceLayerResponse();

            try
            {
                // Rejects zero and negative ids before any repository call is made.
                if (request.IssueTypeIid <= 0)
                {
                    return response.AddInfo<ValidationError>("Issue Type Iid must be greater than 0.");
                }

                var formForIssueType = await GetIssueForm(request.IssueTypeIid);

                // Null covers two cases: no form id is mapped to the issue type, or the search
                // returned no form for that id.
                if (formForIssueType is null)
                {
                    return response.AddInfo<ValidationError>("No form found for the specified issue type.");
                }

                // Splits the form's fields into a bool-keyed dictionary: true for UDF fields
                // (UDFId > 0) and false for standard fields (UDFId null, zero or negative). For
                // example, fields with UDFId null, 0 and 14 give false → [null, 0] and true →
                // [14]. A group that has no members has no key at all.
                var fieldsDictionary = formForIssueType.Fields
                    .GroupBy(field => field.UDFId is > 0)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // When the form has no standard fields, TryGetValue leaves fields null.
                // ValidateFields treats null the same as an empty list.
                fieldsDictionary.TryGetValue(false, out var fields);
                var fieldValidationErrors = ValidateFields(request, fields);

                // As above, udfFields stays null when the form has no UDF fields. ValidateUdfs
                // then rejects every UDF that the request fills in.
                fieldsDictionary.TryGetValue(true, out var udfFields);
                var udfValidationErrors = ValidateUdfs(request.Udfs, udfFields);

                // Standard-field errors are added before UDF errors, so callers see them in that
                // order.
                response.Information.AddRange(fieldValidationErrors);
                response.Information.AddRange(udfValidationErrors);

                return response;
            }
            catch (Exception ex)
            {
                // Logs only the exception message together with the issue type id. The caller
                // receives a generic Error entry instead of any validation errors gathered so far.
                _logger.LogError("Error validating form for issue type {IssueTypeIid}: {Message}", request.IssueTypeIid, ex.Message);
                return response.AddInfo<Error>("Error validating form for issue type");
            }
        }

        private async Task<ViewIssueForm?> GetIssueForm(int issueTypeIid)
        {
            // A result of zero or below from the repository means no form is assigned to this
            // issue type.
            var formIid = await _customScreenRepository.GetIssueFormIidForIssueType(issueTypeIid);

            if (formIid <= 0)
            {
                return null;
            }

            // Searches on the form id alone. When several forms come back, only the first one is
            // used.
            var forms = await _customScreenRepository.Search(new AdvancedIssueFormRootFilter
            {
                Filter = new AdvancedIssueFormFilter { Id = formIid }
            });
            // A null result set or a null Items collection becomes null here, and the caller
            // reports that as "no form found".
            var formForIssueType = forms?.Items?.FirstOrDefault();

            return formForIssueType;
        }

        private static List<ValidationError> ValidateFields(CreateIssue request, List<ViewIssueFormField>? formFields)
        {
            var validationErrors = new List<ValidationError>();

            // Only validate fields if the form actually defines fields.
            // A form with no fields configured should accept requests with fields that aren't on the form.
            if (formFields == null || !formFields.Any())
            {
                return validationErrors;
            }

            // Applies the same UDF test as the grouping in ValidateFormForIssueType, so only
            // standard fields are checked even if a mixed list is passed in.
            var nonUdfFields = formFields.Where(f => !f.UDFId.HasValue || f.UDFId.Value <= 0).ToList();
            // Collects the numeric form field ids that this form allows. Request fields are
            // compared against this set after they have been translated to ids through
            // IssueFormMappings.
            var formFieldIds = nonUdfFields.Select(f => f.FieldId).ToHashSet();

            // Check if any standard fields are present in the request but not allowed on the form
            var presentFields = GetPresentStandardFieldIds(request);
            // A request field is rejected when its mapped id is not on the form. For example, if
            // the form holds ids 12 and 37 and the request fills in Note (id 55), one "not
            // allowed" error is added for Note.
            foreach (var presentFieldId in presentFields)
            {
                if (!formFieldIds.Contains(presentFieldId))
                {
                    var fieldName = GetFieldNameById(presentFieldId);
                    // Every id in presentFields comes from IssueFormMappings, so a name is
                    // normally found here. The guard only matters if an id has no name.
                    if (!string.IsNullOrEmpty(fieldName))
                    {
                        validationErrors.Add(new ValidationError
                        {
                            Description = $"{fieldName}: Field is present in the request but not allowed on this form"
                        });
                    }
                }
            }

            // Second pass: each form field marked Required must be in presentFields. A value that
            // its predicate rejects, such as an empty string or an Iid of zero, counts as missing.
            foreach (var formField in nonUdfFields)
            {
                var fieldId = formField.FieldId;
                var isRequired = formField.Required;

                var fieldName = GetFieldNameById(fieldId);

                // Skip unknown field IDs - don't enforce requirement if we don't know this field
                if (string.IsNullOrEmpty(fieldName))
                {
                    continue;
                }

                // All five CustomRecordField properties map to id 36. Filling in any one of them
                // therefore satisfies a required field 36.
                var isPresentInRequest = presentFields.Contains(fieldId);

                if (isRequired && !isPresentInRequest)
                {
                    validationErrors.Add(new ValidationError { Description = $"{fieldName}: Field is required but not present in the request" });
                }
            }

            return validationErrors;
        }

        private static bool IsStandardFieldPresentInRequest(CreateIssue request, string fieldName)
        {
            return _standardFieldCheckers.TryGetValue(fieldName, out var checker) && checker(request);
        }

        private static HashSet<int> GetPresentStandardFieldIds(CreateIssue request)
        {
            var presentFields = new HashSet<int>();

            foreach (var checker in _standardFieldCheckers)
            {
                // A predicate whose property name has no entry in IssueFormMappings adds no id.
                // The set removes duplicates, so two filled-in custom record fields add 36 only
                // once.
                if (checker.Value(request) && IssueFormMappings.TryGetValue(checker.Key, out var fieldId))
                {
                    presentFields.Add(fieldId);
                }
            }

            return presentFields;
        }

        private static string? GetFieldNameById(int fieldId)
        {
            // A reverse lookup through a linear scan. IssueFormMappings builds a new dictionary on
            // every access. When no entry matches, the default pair has a null Key, so the method
            // returns null. Id 36 is shared by five property names, so only one of them is
            // returned for it.
            var kvp = IssueFormMappings.FirstOrDefault(kvp => kvp.Value == fieldId);
            return kvp.Key;
        }

        private static List<ValidationError> ValidateUdfs(CreateUdfIssueData? udfs, List<ViewIssueFormField>? formFields)
        {
            // Returns an empty list when nothing is wrong. UDF ids appear in the messages as
            // numbers, because no name lookup exists for them.
            var validationErrors = new List<ValidationError>();

            // Build a HashSet of all UDF IDs present in the request
            var udfIdsInRequest = GetAllUdfIdsFromRequest(udfs);

            // This branch handles a form with no UDF fields. Every UDF that the request fills in
            // is then an error. A non-null UDF object whose values are all empty produces no
            // errors.
            if (formFields == null || !formFields.Any())
            {
                if (udfs == null)
                {
                    return validationErrors;
                }

                // Form has no UDFs configured - all UDFs in request are invalid
                foreach (var udfId in udfIdsInRequest)
                {
                    validationErrors.Add(new ValidationError { Description = $"UDF {udfId}: Field is present in the request but not allowed on this form" });
                }

                return validationErrors;
            }

            // Keeps only fields with a positive UDFId, so udfId below is always positive for these
            // entries.
            var udfFields = formFields.Where(f => f.UDFId.HasValue && f.UDFId.Value > 0).ToList();

            // Check for required UDFs that are missing from the request
            foreach (var formField in udfFields)
            {
                var udfId = formField?.UDFId ?? 0;
                var isRequired = formField?.Required ?? false;

                // Uses the same presence rules per UDF type as GetAllUdfIdsFromRequest. The result
                // therefore equals a lookup in udfIdsInRequest, and the two methods must be kept
                // in step.
                var isPresentInRequest = IsUdfPresentInRequest(udfs, udfId);

                // For example, if the form has UDF 5 as required and UDF 9 as optional, and the
                // request fills in Text UDF 9 and List UDF 12 with value 3, this loop reports UDF
                // 5 as missing. The loop below reports UDF 12 as not allowed.
                if (isRequired && !isPresentInRequest)
                {
                    validationErrors.Add(new ValidationError { Description = $"UDF {udfId}: Field is required but not present in the request" });
                }
            }

            // Check if any UDFs are present in the request but not allowed on the form
            if (udfs == null)
            {
                // Without a UDF object in the request, nothing can be present that the form
                // disallows.
                return validationErrors;
            }

            // The set holds nullable ints. The int ids from the request are converted for
            // Contains, so equal numbers still match.
            var formUdfIds = udfFields.Select(f => f.UDFId).ToHashSet();

            foreach (var udfId in udfIdsInRequest)
            {
                if (formUdfIds.Contains(udfId))
                {
                    continue;
                }

                validationErrors.Add(new ValidationError { Description = $"UDF {udfId}: Field is present in the request but not allowed on this form" });
            }

            return validationErrors;
        }

        /// <summary>
        /// A UDF counts as present only when a matching entry carries a usable value: non-empty
        /// text, large text or hyperlink, a list value above zero, a non-null date, decimal, number
        /// or yes/no value, or at least one value for associated-issue and multi-select entries.
        /// Each "== true" turns a null list into false.
        /// </summary>
        private static bool IsUdfPresentInRequest(CreateUdfIssueData? udfs, int udfId)
        {
            if (udfs == null) return false;

            return (udfs.Text?.Any(u => u.UdfId == udfId && !string.IsNullOrEmpty(u.Value)) == true) ||
                   (udfs.LargeText?.Any(u => u.UdfId == udfId && !string.IsNullOrEmpty(u.Value)) == true) ||
                   (udfs.List?.Any(u => u.UdfId == udfId && u.Value > 0) == true) ||
                   (udfs.Date?.Any(u => u.UdfId == udfId && u.Value != null) == true) ||
                   (udfs.Decimal?.Any(u => u.UdfId == udfId && u.Value != null) == true) ||
                   (udfs.Number?.Any(u => u.UdfId == udfId && u.Value != null) == true) ||
                   (udfs.YesNo?.Any(u => u.UdfId == udfId && u.Value != null) == true) ||
                   (udfs.Hyperlink?.Any(u => u.UdfId == udfId && !string.IsNullOrEmpty(u.Value)) == true) ||
                   (udfs.AssociatedIssue?.Any(u => u.UdfId == udfId && u.Values?.Any() == true) == true) ||
                   (udfs.MultiSelectList?.Any(u => u.UdfId == udfId && u.Values?.Any() == true) == true);
        }

        /// <summary>
        /// Collects the ids of every UDF entry that holds a value, across all ten typed lists.
        /// Entries with empty values are left out, so sending a blank UDF is neither rejected as
        /// disallowed nor counted as filling a required field. An id that appears in several lists
        /// is kept once.
        /// </summary>
        private static HashSet<int> GetAllUdfIdsFromRequest(CreateUdfIssueData? udfs)
        {
            var udfIds = new HashSet<int>();

            if (udfs == null)
            {
                return udfIds;
            }

            if (udfs.Text != null)
            {
                foreach (var udf in udfs.Text.Where(u => !string.IsNullOrEmpty(u.Value)))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.LargeText != null)
            {
                foreach (var udf in udfs.LargeText.Where(u => !string.IsNullOrEmpty(u.Value)))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.List != null)
            {
                // A list value of zero or below is treated as no selection.
                foreach (var udf in udfs.List.Where(u => u.Value > 0))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.Date != null)
            {
                foreach (var udf in udfs.Date.Where(u => u.Value != null))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.Decimal != null)
            {
                foreach (var udf in udfs.Decimal.Where(u => u.Value != null))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.Number != null)
            {
                foreach (var udf in udfs.Number.Where(u => u.Value != null))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.YesNo != null)
            {
                foreach (var udf in udfs.YesNo.Where(u => u.Value != null))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.Hyperlink != null)
            {
                foreach (var udf in udfs.Hyperlink.Where(u => !string.IsNullOrEmpty(u.Value)))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.AssociatedIssue != null)
            {
                // Multi-value types count only when their Values collection exists and holds at
                // least one item.
                foreach (var udf in udfs.AssociatedIssue.Where(u => u.Values?.Any() == true))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            if (udfs.MultiSelectList != null)
            {
                foreach (var udf in udfs.MultiSelectList.Where(u => u.Values?.Any() == true))
                {
                    udfIds.Add(udf.UdfId);
                }
            }

            return udfIds;
        }

        // Get dictionary mapping IssueFormField names to their standard ObveRel form field IDs
        private static IDictionary<string, int> IssueFormMappings => new Dictionary<string, int>
        {
            { nameof(CreateIssue.AssetIids), 2 },
            { nameof(CreateIssue.AssignedTo), 3 },
            { nameof(CreateIssue.SubmittedBy), 64 },
            { nameof(CreateIssue.CauseIid), 7 },
            { nameof(CreateIssue.ClassIid), 8 },
            { nameof(CreateIssue.ConfigItemIid), 11 },
            { nameof(CreateIssue.Description), 12 },
            { nameof(CreateIssue.LocationIid), 34 },
            { nameof(CreateIssue.Note), 55 },
            { nameof(CreateIssue.ProjectIid), 35 },
            { nameof(CreateIssue.CustomRecordField1), 36 },
            { nameof(CreateIssue.CustomRecordField2), 36 },
            { nameof(CreateIssue.CustomRecordField3), 36 },
            { nameof(CreateIssue.CustomRecordField4), 36 },
            { nameof(CreateIssue.CustomRecordField5), 36 },
            { nameof(CreateIssue.Subject), 37 },
            { nameof(CreateIssue.LaborTime), 53 },
            { nameof(CreateIssue.NextActionedTo), 56 },
            { nameof(CreateIssue.OrganizationIid), 57 },
            { nameof(CreateIssue.PriorityIid), 58 },
            { nameof(CreateIssue.RequiredByDate), 60 },
            { nameof(CreateIssue.ResponsibleDepartmentIid), 61 },
            { nameof(CreateIssue.SeverityIid), 62 },
            { nameof(CreateIssue.SolutionIid), 63 },
            { nameof(CreateIssue.SubStatusIid), 65 },
            { nameof(CreateIssue.SubType1Iid), 66 },
            { nameof(CreateIssue.SubType2Iid), 67 },
            { nameof(CreateIssue.SubType3Iid), 68 },
            { nameof(CreateIssue.SubType4Iid), 69 },
            { nameof(CreateIssue.TargetDate), 71 }
        };

        // Check method for each standard field
        private static readonly Dictionary<string, Func<CreateIssue, bool>> _standardFieldCheckers = new()
        {
            { nameof(CreateIssue.AssetIids), req => !req.AssetIids.IsNullOrEmpty() },
            { nameof(CreateIssue.AssignedTo), req => req.AssignedTo is { Iid: > 0 } },
            { nameof(CreateIssue.SubmittedBy), req => req.SubmittedBy is { Iid: > 0 } },
            { nameof(CreateIssue.CauseIid), req => req.CauseIid is > 0 },
            { nameof(CreateIssue.ClassIid), req => req.ClassIid is > 0 },
            { nameof(CreateIssue.ConfigItemIid), req => req.ConfigItemIid is not null },
            { nameof(CreateIssue.Description), req => !string.IsNullOrEmpty(req.Description) },
            { nameof(CreateIssue.CustomRecordField1), req => !string.IsNullOrEmpty(req.CustomRecordField1) },
            { nameof(CreateIssue.CustomRecordField2), req => !string.IsNullOrEmpty(req.CustomRecordField2) },
            { nameof(CreateIssue.CustomRecordField3), req => !string.IsNullOrEmpty(req.CustomRecordField3) },
            { nameof(CreateIssue.CustomRecordField4), req => !string.IsNullOrEmpty(req.CustomRecordField4) },
            { nameof(CreateIssue.CustomRecordField5), req => !string.IsNullOrEmpty(req.CustomRecordField5) },
            { nameof(CreateIssue.LocationIid), req => req.LocationIid is > 0 },
            { nameof(CreateIssue.Note), req => !string.IsNullOrEmpty(req.Note) },
            { nameof(CreateIssue.PriorityIid), req => req.PriorityIid is > 0 },
            { nameof(CreateIssue.ProjectIid), req => req.ProjectIid is > 0 },
            { nameof(CreateIssue.Subject), req => !string.IsNullOrEmpty(req.Subject) },
            { nameof(CreateIssue.LaborTime), req => req.LaborTime is { TotalHours: > 0 } },
            { nameof(CreateIssue.NextActionedTo), req => req.NextActionedTo is { Iid: > 0 } },
            { nameof(CreateIssue.OrganizationIid), req => req.OrganizationIid is > 0 },
            { nameof(CreateIssue.ResponsibleDepartmentIid), req => req.ResponsibleDepartmentIid is > 0 },
            { nameof(CreateIssue.SeverityIid), req => req.SeverityIid is > 0 },
            { nameof(CreateIssue.SubStatusIid), req => req.SubStatusIid is > 0 },
            { nameof(CreateIssue.SubType1Iid), req => req.SubType1Iid is > 0 },
            { nameof(CreateIssue.SubType2Iid), req => req.SubType2Iid is > 0 },
            { nameof(CreateIssue.SubType3Iid), req => req.SubType3Iid is > 0 },
            { nameof(CreateIssue.SubType4Iid), req => req.SubType4Iid is > 0 },
            { nameof(CreateIssue.SolutionIid), req => req.SolutionIid is > 0 },
            { nameof(CreateIssue.TargetDate), req => req.TargetDate != null },
            { nameof(CreateIssue.RequiredByDate), req => req.RequiredByDate != null }
        };
    }
}
