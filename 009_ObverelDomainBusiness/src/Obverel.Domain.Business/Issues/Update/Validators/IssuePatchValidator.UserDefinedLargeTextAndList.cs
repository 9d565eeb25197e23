/*
 * Validates the user-defined large-text and list entries of an issue patch request, with one
 * nested validator built per field identifier that uses the parent's field repository, list-item
 * repository and claims authorizer. Each entry's checks run in a fixed order under cascade stop.
 * The identifier must parse as an integer naming an existing field of the right kind, then a
 * private field requires the initiating user to hold the private-field edit claim, and then the
 * value itself is checked: length for large text and a known list item for lists. The initiating
 * user is read from the root context data under "initiatingUser", so the caller must store it
 * there before validating.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators
{
    public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
    {
        /// <summary>
        /// Checks one large-text user-defined field entry; index is the field identifier as a
        /// string, and it is also interpolated into every message.
        /// </summary>
        private class UserDefinedLargeTextValidator : AbstractValidator<PatchRequest>
        {
            public UserDefinedLargeTextValidator(IssuePatchValidator parent, string index)
            {
                // Cascade stop means each check runs only if the one before it passed, so the
                // existence check guards the lookups after it. The trailing When applies only to
                // MaximumLength: existence and authorization run even for a null or blank value,
                // while a blank value skips the 7800-character limit.
                RuleFor(x => x.StringValue)
                    .Cascade(CascadeMode.Stop)
                    .MustAsync(async (request, value, context, token) =>
                    {
                        // An identifier such as "12" is looked up as field 12 restricted to the
                        // LargeText type, so a field of another type with that id fails here; a
                        // non-numeric identifier falls through to false.
                        if (int.TryParse(index, out var fieldIid))
                        {
                            return await parent._userDefinedFieldsRepository
                                .DoesExist(new UserDefinedFieldFilter
                                {
                                    Iid = new IntFilter
                                    {
                                        Type = IntMatchType.Equals,
                                        Values = new List<int> { fieldIid }
                                    },
                                    KeyId = new EnumFilter<UdfType>
                                    {
                                        Type = EnumMatchType.Equals,
                                        Values = new List<UdfType> { UdfType.LargeText }
                                    }
                                });
                        }
                        return false;
                    })
                    .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.UserDefinedFieldValue}/{PatchIssueUdFieldPaths.LargeText} field.")
                    .MustAsync(async (request, value, context, token) =>
                    {
                        // The parse is repeated because the out variable of the first check is
                        // local to its lambda. The false branch cannot decide the result, since
                        // cascade stop has already ended the chain if the same parse failed in the
                        // first check.
                        if (!int.TryParse(index, out var fieldIid))
                        {
                            return false;
                        }

                        // Fetches the field itself rather than only testing existence, because its
                        // IsPrivate flag is needed.
                        var result = await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                        {
                            Filter = new UserDefinedFieldFilter
                            {
                                Iid = new IntFilter
                                {
                                    Type = IntMatchType.Equals,
                                    Values = new List<int> { fieldIid }
                                },
                                KeyId = new EnumFilter<UdfType>
                                {
                                    Type = EnumMatchType.Equals,
                                    Values = new List<UdfType> { UdfType.LargeText }
                                },
                            }
                        });
                        var udf = result.Items.FirstOrDefault();

                        // Public fields pass without an authorization call, and a null result (the
                        // field vanished between the two queries) also passes. For private fields
                        // the result is the claims authorizer's answer for the initiating user;
                        // because of the as cast, a stored value that is not IUserIds is passed as
                        // null.
                        return udf == null
                            || !udf.IsPrivate
                            || await parent._claimsAuthorizer.Authorize(
                                AuthorizationClaim.Edit_Private_UD_Field_Issue,
                                (context.RootContextData["initiatingUser"] as IUserIds)!);
                    })
                    .WithMessage($"User is not authorized to edit this User Defined Large Text Field ({index}).")
                    .MaximumLength(7800)
                    .WithMessage($"{PatchIssueFieldPaths.UserDefinedFieldValue}/{PatchIssueUdFieldPaths.LargeText} ({index}) must be 7800 characters or fewer.")
                    .When(t => !string.IsNullOrWhiteSpace(t.StringValue), ApplyConditionTo.CurrentValidator);
            }
        }

        /// <summary>
        /// Checks one list user-defined field entry, validating IntValue as the chosen list item
        /// id, with the same field and authorization checks plus a check that the item exists.
        /// </summary>
        private class UserDefinedListValidator : AbstractValidator<PatchRequest>
        {
            public UserDefinedListValidator(IssuePatchValidator parent, string index)
            {
                // GreaterThan and the final item-existence check each carry their own condition,
                // Replace with a non-null Value, applied only to that validator; the
                // field-existence and authorization checks run for every operation. For example, a
                // Replace whose value is 0 fails at GreaterThan, and cascade stop then prevents
                // any repository call.
                RuleFor(x => x.IntValue)
                    .Cascade(CascadeMode.Stop)
                    .GreaterThan(0)
                    .WithMessage($"{PatchIssueFieldPaths.UserDefinedFieldValue}/{PatchIssueUdFieldPaths.List} value must be a positive integer.")
                    .When(x => x.Op == PatchOperation.Replace && x.Value is not null, ApplyConditionTo.CurrentValidator)
                    .MustAsync(async (request, value, context, token) =>
                    {
                        // Restricting the lookup to UdfType.List makes a large-text field id fail
                        // here.
                        if (int.TryParse(index, out var fieldIid))
                        {
                            return await parent._userDefinedFieldsRepository
                                .DoesExist(new UserDefinedFieldFilter
                                {
                                    Iid = new IntFilter
                                    {
                                        Type = IntMatchType.Equals,
                                        Values = new List<int> { fieldIid }
                                    },
                                    KeyId = new EnumFilter<UdfType>
                                    {
                                        Type = EnumMatchType.Equals,
                                        Values = new List<UdfType> { UdfType.List }
                                    }
                                });
                        }
                        return false;
                    })
                    .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.UserDefinedFieldValue}/{PatchIssueUdFieldPaths.List} field.")
                    .MustAsync(async (request, value, context, token) =>
                    {
                        if (!int.TryParse(index, out var fieldIid))
                        {
                            return false;
                        }

                        var result = await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                        {
                            Filter = new UserDefinedFieldFilter
                            {
                                Iid = new IntFilter
                                {
                                    Type = IntMatchType.Equals,
                                    Values = new List<int> { fieldIid }
                                },
                                KeyId = new EnumFilter<UdfType>
                                {
                                    Type = EnumMatchType.Equals,
                                    Values = new List<UdfType> { UdfType.List }
                                },
                            }
                        });
                        var udf = result.Items.FirstOrDefault();

                        // Same authorization rule and private-field edit claim as for large-text
                        // fields.
                        return udf == null
                            || !udf.IsPrivate
                            || await parent._claimsAuthorizer.Authorize(
                                AuthorizationClaim.Edit_Private_UD_Field_Issue,
                                (context.RootContextData["initiatingUser"] as IUserIds)!);
                    })
                    .WithMessage($"User is not authorized to edit this User Defined List Field ({index}).")
                    .MustAsync(async (request, listIid, context, token) =>
                    {
                        // Runs last, only after the field exists and the user may edit it; listIid
                        // is the IntValue being validated. The doubled braces in the interpolated
                        // message leave a literal {PropertyValue} placeholder, which
                        // FluentValidation fills with that value.
                        return await parent._userDefinedFieldListItemsRepository
                            .DoesExist(new UdfListItemFilter
                            {
                                Iid = new IntFilter
                                {
                                    Type = IntMatchType.Equals,
                                    Values = new List<int> { listIid }
                                }
                            });
                    })
                    .WithMessage($"{{PropertyValue}} is not a valid {PatchIssueFieldPaths.UserDefinedFieldValue}/{PatchIssueUdFieldPaths.List} value.")
                    .When(request => request.Op == PatchOperation.Replace && request.Value is not null, ApplyConditionTo.CurrentValidator);
            }
        }
    }
}
