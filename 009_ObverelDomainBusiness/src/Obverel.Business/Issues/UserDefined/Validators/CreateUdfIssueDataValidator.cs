/*
 * Validates the user-defined field values supplied when an issue is created, grouped by field type
 * (text, large text, hyperlink, list, date, decimal, number, yes/no, multi-select list and
 * associated issue). Each group is checked only when it has entries. A group first gets the
 * UniqueToCollection check keyed on each entry's UdfId, and then every entry goes to a
 * type-specific child validator built from the injected repositories. The associated-issue group
 * also requires a permission check on the requesting user.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.Create;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class CreateUdfIssueDataValidator : AbstractValidator<CreateUdfIssueData>
{
    /// <summary>
    /// All rules and child validators are built once in this constructor, so each child validator
    /// instance is shared by every validation this validator runs.
    /// </summary>
    public CreateUdfIssueDataValidator(
        IIssueRepository issueRepository,
        IUserDefinedFieldsRepository userDefinedFieldsRepository,
        IUdfListItemsRepository udfListItemsRepository,
        IClaimsAuthorizer claimsAuthorizer)
    {
        // The When condition covers both rules inside it, so an empty Text list skips the
        // uniqueness check and the per-entry check. For example, two Text entries with the same
        // UdfId are checked by UniqueToCollection, and each entry is still passed to
        // TextUdfDataValidator.
        When(
            u => u.Text.Any(),
            () =>
            {
                RuleFor(u => u.Text).UniqueToCollection(x => x.UdfId);
                // RuleForEach reports child failures under indexed property names such as Text[1],
                // which shows which entry failed.
                RuleForEach(u => u.Text).SetValidator(new TextUdfDataValidator(userDefinedFieldsRepository));
            }
        );

        When(
            u => u.LargeText.Any(),
            () =>
            {
                RuleFor(u => u.LargeText).UniqueToCollection(x => x.UdfId);
                RuleForEach(u => u.LargeText).SetValidator(new LargeTextUdfDataValidator(userDefinedFieldsRepository));
            }
        );

        When(
            u => u.Hyperlink.Any(),
            () =>
            {
                RuleFor(u => u.Hyperlink).UniqueToCollection(x => x.UdfId);
                RuleForEach(
                    u => u.Hyperlink
                ).SetValidator(new HyperLinkUdfDataValidator(userDefinedFieldsRepository));
            }
        );

        When(
            u => u.List.Any(),
            () =>
            {
                RuleFor(u => u.List).UniqueToCollection(x => x.UdfId);
                // Only the List and MultiSelectList child validators receive
                // udfListItemsRepository in addition to the field repository.
                RuleForEach(
                    u => u.List
                ).SetValidator(new ListUdfDataValidator(userDefinedFieldsRepository, udfListItemsRepository));
            }
        );

        When(
            u => u.Date.Any(),
            () =>
            {
                RuleFor(u => u.Date).UniqueToCollection(x => x.UdfId);
                RuleForEach(u => u.Date).SetValidator(new DateUdfDataValidator(userDefinedFieldsRepository));
            }
        );

        When(
            u => u.Decimal.Any(),
            () =>
            {
                RuleFor(u => u.Decimal).UniqueToCollection(x => x.UdfId);
                RuleForEach(u => u.Decimal).SetValidator(new DecimalUdfDataValidator(userDefinedFieldsRepository));
            }
        );

        When(
            u => u.Number.Any(),
            () =>
            {
                RuleFor(u => u.Number).UniqueToCollection(x => x.UdfId);
                RuleForEach(u => u.Number).SetValidator(new NumberUdfDataValidator(userDefinedFieldsRepository));
            }
        );

        When(
            u => u.YesNo.Any(),
            () =>
            {
                RuleFor(u => u.YesNo).UniqueToCollection(x => x.UdfId);
                // YesNo values are checked by BooleanUdfDataValidator, so the group name and the
                // validator name differ.
                RuleForEach(u => u.YesNo).SetValidator(new BooleanUdfDataValidator(userDefinedFieldsRepository));
            }
        );

        When(
            u => u.MultiSelectList.Any(),
            () =>
            {
                RuleFor(u => u.MultiSelectList).UniqueToCollection(x => x.UdfId)
                    .When(u => u.MultiSelectList is not null && u.MultiSelectList.Any());
                RuleForEach(
                    u => u.MultiSelectList
                ).SetValidator(new MultiSelectUdfDataValidator(userDefinedFieldsRepository, udfListItemsRepository));
            }
        );

        When(
            u => u.AssociatedIssue.Any(),
            () =>
            {
                // The permission check uses RequestingUser.Id from the whole request object, not
                // anything inside an entry. WithMessage applies only to the UserHasPermission
                // check before it, so the uniqueness check keeps its own message.
                RuleFor(u => u.AssociatedIssue)
                    .UserHasPermission(
                        async (x) => await claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(
                            AuthorizationClaim.EditCrossLinkedUdfValue, x.RequestingUser.Id
                        )
                    )
                    .WithMessage("User does not have permission to set Associated Issue UDFs.")
                    .UniqueToCollection(x => x.UdfId);
                // This is the only child validator given issueRepository, alongside the field
                // repository.
                RuleForEach(
                    u => u.AssociatedIssue
                ).SetValidator(new AssociatedIssueUdfDataValidator(issueRepository, userDefinedFieldsRepository));
            }
        );
    }
}
