/*
 * Three nested validators check one patch operation that targets a user-defined date, yes/no or
 * number field named by an index string. Each one is built with the enclosing IssuePatchValidator
 * and uses its user-defined-field repository and claims authorizer. The first async rule asks
 * whether a field with that numeric id and the matching type exists. Because the cascade is set to
 * stop, the second rule runs only after the first passes. The second rule loads the field and, if
 * it is private, checks that the initiating user may edit private user-defined fields.
 */
using FluentValidation;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
    /// <summary>
    /// Validates a patch to a date field; the yes/no and number validators below repeat the same
    /// two rules with their own type and message.
    /// </summary>
    private class UserDefinedDateValidator : AbstractValidator<PatchRequest>
    {
        /// <summary>
        /// The index stays a string and is parsed inside each rule, so a non-numeric index becomes
        /// a failed rule with the "not a valid" message rather than an exception here.
        /// </summary>
        public UserDefinedDateValidator(IssuePatchValidator parent, string index)
        {
            // The rule hangs on DateValue, but neither lambda reads the value: both checks concern
            // the field definition and the caller's rights, not the date sent.
            RuleFor(x => x.DateValue)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (request, value, context, token) =>
                {
                    // A non-numeric index such as "abc" fails here, while "07" parses to 7 and is
                    // looked up as id 7.
                    if (!int.TryParse(index, out int indexInt))
                        return false;
                    // Both the id and the type must match, so an id that belongs to a number field
                    // is rejected as an invalid date field.
                    return await parent._userDefinedFieldsRepository.DoesExist(new UserDefinedFieldFilter()
                    {
                        Iid = new()
                        {
                            Type = IntMatchType.All,
                            Values = [indexInt]
                        },
                        KeyId = new()
                        {
                            Type = EnumMatchType.All,
                            Values = [UdfType.Date]
                        }
                    });
                })
                .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.Ud}/{PatchIssueUdFieldPaths.IndexedDates} field.")
                .MustAsync(async (request, value, context, token) =>
                {
                    // The index is parsed again because each lambda is independent; with the stop
                    // cascade this point is reached only if the first rule already parsed it.
                    if (!int.TryParse(index, out int indexInt))
                        return false;

                    // Same id-and-type filter as the existence check, but through Search so the
                    // field's IsPrivate flag can be read; only the first match is used.
                    ViewUserDefinedField? udf = (await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter()
                    {
                        Filter = new()
                        {
                            Iid = new()
                            {
                                Type = IntMatchType.All,
                                Values = [indexInt]
                            },
                            KeyId = new()
                            {
                                Type = EnumMatchType.All,
                                Values = [UdfType.Date]
                            }
                        }
                    })).Items.FirstOrDefault();


                    // A null result or a public field passes without an authorization call. A
                    // private field passes only when Authorize returns true. The "initiatingUser"
                    // entry must be present in the root context data, because the dictionary
                    // indexer throws on a missing key. An entry that is not an IUserIds reaches
                    // Authorize as null.
                    return udf is null ||
                        udf.IsPrivate is false ||
                        (await parent._claimsAuthorizer.Authorize(AuthorizationClaim.EditPrivateUserDefinedField, context.RootContextData["initiatingUser"] as IUserIds) is true);
                })
                .WithMessage($"User is not authorized to edit this User Defined Date Field ({index}).");
        }
    }

    private class UserDefinedYesNoValidator : AbstractValidator<PatchRequest>
    {
        /// <summary>
        /// Same flow as the date validator, checking fields of type YesNo against BoolValue.
        /// </summary>
        public UserDefinedYesNoValidator(IssuePatchValidator parent, string index)
        {
            RuleFor(x => x.BoolValue)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (request, value, context, token) =>
                {
                    if (!int.TryParse(index, out int indexInt))
                        return false;
                    // The filter requires UdfType.YesNo, so a date or number field with this id
                    // fails with the Yes/No path message.
                    return await parent._userDefinedFieldsRepository.DoesExist(new UserDefinedFieldFilter()
                    {
                        Iid = new()
                        {
                            Type = IntMatchType.All,
                            Values = [indexInt]
                        },
                        KeyId = new()
                        {
                            Type = EnumMatchType.All,
                            Values = [UdfType.YesNo]
                        }
                    });
                })
                .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.Ud}/{PatchIssueUdFieldPaths.IndexedYesNos} field.")
                .MustAsync(async (request, value, context, token) =>
                {
                    if (!int.TryParse(index, out int indexInt))
                        return false;

                    // Looked up again with the same filter so that IsPrivate can be checked.
                    ViewUserDefinedField? udf = (await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter()
                    {
                        Filter = new()
                        {
                            Iid = new()
                            {
                                Type = IntMatchType.All,
                                Values = [indexInt]
                            },
                            KeyId = new()
                            {
                                Type = EnumMatchType.All,
                                Values = [UdfType.YesNo]
                            }
                        }
                    })).Items.FirstOrDefault();


                    // Private yes/no fields need the EditPrivateUserDefinedField claim. Public or
                    // unfound ones pass here.
                    return udf is null ||
                        udf.IsPrivate is false ||
                        (await parent._claimsAuthorizer.Authorize(AuthorizationClaim.EditPrivateUserDefinedField, context.RootContextData["initiatingUser"] as IUserIds) is true);
                })
                .WithMessage($"User is not authorized to edit this User Defined Yes/No Field ({index}).");
        }
    }

    private class UserDefinedNumberValidator : AbstractValidator<PatchRequest>
    {
        /// <summary>
        /// Same flow again for Number fields, attached to IntValue.
        /// </summary>
        public UserDefinedNumberValidator(IssuePatchValidator parent, string index)
        {
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (request, value, context, token) =>
                {
                    if (!int.TryParse(index, out int indexInt))
                        return false;
                    // For example, index "3" passes only if field 3 exists with type Number.
                    return await parent._userDefinedFieldsRepository.DoesExist(new UserDefinedFieldFilter()
                    {
                        Iid = new()
                        {
                            Type = IntMatchType.All,
                            Values = [indexInt]
                        },
                        KeyId = new()
                        {
                            Type = EnumMatchType.All,
                            Values = [UdfType.Number]
                        }
                    });
                })
                .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.Ud}/{PatchIssueUdFieldPaths.IndexedNumbers} field.")
                .MustAsync(async (request, value, context, token) =>
                {
                    if (!int.TryParse(index, out int indexInt))
                        return false;

                    // The second lookup repeats the filter, so the rule costs two repository calls
                    // per patch operation.
                    ViewUserDefinedField? udf = (await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter()
                    {
                        Filter = new()
                        {
                            Iid = new()
                            {
                                Type = IntMatchType.All,
                                Values = [indexInt]
                            },
                            KeyId = new()
                            {
                                Type = EnumMatchType.All,
                                Values = [UdfType.Number]
                            }
                        }
                    })).Items.FirstOrDefault();


                    // As in the other validators, authorization is consulted only for private
                    // fields.
                    return udf is null ||
                        udf.IsPrivate is false ||
                        (await parent._claimsAuthorizer.Authorize(AuthorizationClaim.EditPrivateUserDefinedField, context.RootContextData["initiatingUser"] as IUserIds) is true);
                })
                .WithMessage($"User is not authorized to edit this User Defined Number Field ({index}).");
        }
    }
}
