/*
 * Two nested validators check one user-defined field entry in an issue patch: a decimal entry
 * through DoubleValue and a hyperlink entry through StringValue. Each is built for a single index
 * string and chains its rules with Cascade Stop. First, the index must parse as an int and name an
 * existing field of the matching type in the parent's repository. Next, a private field requires
 * the initiating user to hold the private-field claim. The hyperlink validator then checks URL
 * format and length, but only for non-blank strings. Callers must store the user under
 * "initiatingUser" in the root context data before validating.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using System.Text.RegularExpressions;

namespace Obverel.Domain.Business.Issues.Update.Validators;

public partial class IssuePatchValidator
{
    /// <summary>
    /// Validates the DoubleValue of a patch aimed at the user-defined decimal field named by index.
    /// </summary>
    private class UserDefinedDecimalValidator : AbstractValidator<Domain.Models.PatchRequest>
    {
        public UserDefinedDecimalValidator(IssuePatchValidator parent, string index) : base()
        {
            // With Cascade Stop, a failed existence check ends the chain, so the authorization
            // lookup runs only for a field that exists.
            RuleFor(x => x.DoubleValue)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (request, value, context, token) =>
                {
                    // A non-numeric index such as "abc" fails here with the "not a valid" message,
                    // and no repository call is made.
                    if (!int.TryParse(index, out int iid))
                    {
                        return false;
                    }
                    // The filter pairs the parsed Iid with the UD_DECIMAL type only, so an
                    // existing field of another type with the same Iid still fails.
                    return await parent._userDefinedFieldsRepository.DoesExist(new UserDefinedFieldFilter
                    {
                        Iid = new IntFilter
                        {
                            Type = IntMatchType.Equal,
                            Values = new List<int> { iid }
                        },
                        KeyId = new EnumFilter<UdfType>
                        {
                            Type = EnumMatchType.In,
                            Values = new List<UdfType> { UdfType.UD_DECIMAL }
                        }
                    });
                })
                .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.UserDefines}/{PatchIssueUdFieldPaths.Decimal} field.")
                //Validates the user has permission to edit private fields.
                .MustAsync(async (request, value, context, token) =>
                {
                    // Each lambda parses index on its own because the rules share no local state.
                    if (!int.TryParse(index, out int iid))
                    {
                        return false;
                    }

                    // Uses the same Iid and type filter as the existence check and keeps only the
                    // first match.
                    var field = (await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                    {
                        Filter = new UserDefinedFieldFilter
                        {
                            Iid = new IntFilter
                            {
                                Type = IntMatchType.Equal,
                                Values = new List<int> { iid }
                            },
                            KeyId = new EnumFilter<UdfType>
                            {
                                Type = EnumMatchType.In,
                                Values = new List<UdfType> { UdfType.UD_DECIMAL }
                            }
                        }
                    })).Items.FirstOrDefault();

                    // Short-circuiting means the claims authorizer is called only for a private
                    // field, and a missing field passes this rule. If the stored user is not an
                    // IUserIds, the `as` cast passes null.
                    return field is null //Field does not exist. 
                        || !field.IsPrivate //Field exists and is not private.
                        || await parent._claimsAuthorizer.Authorize(
                            AuthorizationClaim.CAN_ACCESS_USER_DEFINED_PRIVATE_FIELDS,
                            context.RootContextData["initiatingUser"] as Domain.Business.Users.Interfaces.IUserIds); //Field exists, is private, and user has claim.
                })
                .WithMessage($"User is not authorized to edit this User Defined Decimal Field ({index}).");
        }
    }
    /// <summary>
    /// Validates the StringValue of a patch aimed at the user-defined hyperlink field named by
    /// index.
    /// </summary>
    private class UserDefinedHyperlinkValidator : AbstractValidator<Domain.Models.PatchRequest>
    {
        private readonly Regex _hyperlinkRegex = new Regex(@"^(?:(?:http(?:s)?|ftp):\/\/)(?:\S+(?::(?:\S)*)?@)?(?:(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)(?:\.(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)*(?:\.(?:[a-z0-9\u00a1-\uffff]){2,})(?::(?:\d){2,5})?(?:\/(?:\S)*)?$", RegexOptions.NonBacktracking);

        public UserDefinedHyperlinkValidator(IssuePatchValidator parent, string index) : base()
        {
            // Each When uses ApplyConditionTo.CurrentValidator, so it guards only the rule just
            // before it. A null or blank value skips the URL and length checks but still goes
            // through the existence and authorization checks.
            RuleFor(x => x.StringValue)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (request, value, context, token) =>
                {
                    if (!int.TryParse(index, out int iid))
                    {
                        return false;
                    }
                    // Same existence check as for decimals, restricted to the UD_HYPERLINK type.
                    return await parent._userDefinedFieldsRepository.DoesExist(new UserDefinedFieldFilter
                    {
                        Iid = new IntFilter
                        {
                            Type = IntMatchType.Equal,
                            Values = new List<int> { iid }
                        },
                        KeyId = new EnumFilter<UdfType>
                        {
                            Type = EnumMatchType.In,
                            Values = new List<UdfType> { UdfType.UD_HYPERLINK }
                        }
                    });
                })
                .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.UserDefines}/{PatchIssueUdFieldPaths.Hyperlink} field.")
                //Validates the user has permission to edit private fields.
                .MustAsync(async (request, value, context, token) =>
                {
                    if (!int.TryParse(index, out int iid))
                    {
                        return false;
                    }

                    var field = (await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                    {
                        Filter = new UserDefinedFieldFilter
                        {
                            Iid = new IntFilter
                            {
                                Type = IntMatchType.Equal,
                                Values = new List<int> { iid }
                            },
                            KeyId = new EnumFilter<UdfType>
                            {
                                Type = EnumMatchType.In,
                                Values = new List<UdfType> { UdfType.UD_HYPERLINK }
                            }
                        }
                    })).Items.FirstOrDefault();

                    // A missing field or a public field passes. A private field requires the
                    // CAN_ACCESS_USER_DEFINED_PRIVATE_FIELDS claim.
                    return field is null //Field does not exist. 
                        || !field.IsPrivate //Field exists and is not private.
                        || await parent._claimsAuthorizer.Authorize(
                            AuthorizationClaim.CAN_ACCESS_USER_DEFINED_PRIVATE_FIELDS,
                            context.RootContextData["initiatingUser"] as Domain.Business.Users.Interfaces.IUserIds); //Field exists, is private, and user has claim.
                })
                .WithMessage($"User is not authorized to edit this User Defined Hyperlink Field ({index}).")
                .Must(x => _hyperlinkRegex.IsMatch(x))
                .WithMessage($"{PatchIssueFieldPaths.UserDefines}/{PatchIssueUdFieldPaths.Hyperlink} ({index}) must be a valid URL.")
                .When(t => !string.IsNullOrWhiteSpace(t.StringValue), applyConditionTo: ApplyConditionTo.CurrentValidator)
                .MaximumLength(256)
                .WithMessage($"{PatchIssueFieldPaths.UserDefines}/{PatchIssueUdFieldPaths.Hyperlink} ({index}) must be 256 characters or fewer.")
                .When(t => !string.IsNullOrWhiteSpace(t.StringValue), applyConditionTo: ApplyConditionTo.CurrentValidator);
        }
    }
}
