/*
 * Builds validation for an issue task filter by handing each filterable field to a validator for
 * that field's value kind: integer, float, string, boolean, date, referenced entity with string or
 * int id, or enum. Every validator comes in through the constructor, so these rules only register
 * the delegation. What makes a filter valid is decided by the injected validators. Enum validators
 * are made per enum type by the factory.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Business.Issues.Tasks.Validators;

public class IssueTaskFilterValidator : AdvancedFilterValidator<IssueTaskFilter> {
    public IssueTaskFilterValidator(
        IValidator<IntFilter> intFilterValidator,
        IValidator<FloatFilter> floatFilterValidator,
        IValidator<StringFilter> stringFilterValidator,
        IValidator<BooleanFilter> booleanFilterValidator,
        IValidator<DateFilter> dateFilterValidator,
        IEnumFilterValidatorFactory enumFilterValidatorFactory,
        IValidator<ReferencedEntityStringIdFilter> referencedEntityStringFilterValidator,
        IValidator<ReferencedEntityIntIdFilter> referencedEntityIntFilterValidator
    ) {
        // Identifier, issue number and display-order fields hold whole numbers, and they all reuse
        // the same injected int filter validator.
        this.RuleFor(x => x.Iid).SetValidator(intFilterValidator);
        this.RuleFor(x => x.IssueNumber).SetValidator(intFilterValidator);
        this.RuleFor(x => x.DisplayOrder).SetValidator(intFilterValidator);
        this.RuleFor(x => x.PredefinedTaskIid).SetValidator(intFilterValidator);
        this.RuleFor(x => x.TimeNoteIid).SetValidator(intFilterValidator);
        // DependencyOrder goes through the float filter validator, unlike the integer DisplayOrder
        // above.
        this.RuleFor(x => x.DependencyOrder).SetValidator(floatFilterValidator);
        this.RuleFor(x => x.Note).SetValidator(stringFilterValidator);
        this.RuleFor(x => x.Text).SetValidator(stringFilterValidator);
        this.RuleFor(x => x.TimeNoteText).SetValidator(stringFilterValidator);
        // The six cancel and close flags, one for each NA, No and Yes answer, share the boolean
        // filter validator.
        this.RuleFor(x => x.CancelOnNA).SetValidator(booleanFilterValidator);
        this.RuleFor(x => x.CancelOnNo).SetValidator(booleanFilterValidator);
        this.RuleFor(x => x.CancelOnYes).SetValidator(booleanFilterValidator);
        this.RuleFor(x => x.CloseOnNA).SetValidator(booleanFilterValidator);
        this.RuleFor(x => x.CloseOnNo).SetValidator(booleanFilterValidator);
        this.RuleFor(x => x.CloseOnYes).SetValidator(booleanFilterValidator);
        // Assigned, completed and due dates use the date filter validator.
        this.RuleFor(x => x.AssignedDate).SetValidator(dateFilterValidator);
        this.RuleFor(x => x.CompletedDate).SetValidator(dateFilterValidator);
        this.RuleFor(x => x.DueDate).SetValidator(dateFilterValidator);
        // User references are keyed by a string id, so they use the string-id referenced-entity
        // validator.
        this.RuleFor(x => x.AssignedByUser).SetValidator(referencedEntityStringFilterValidator);
        this.RuleFor(x => x.AssignedToUser).SetValidator(referencedEntityStringFilterValidator);
        this.RuleFor(x => x.CompletedByUser).SetValidator(referencedEntityStringFilterValidator);
        // Task groups and sub-statuses chosen per answer are referenced by int id, so they use the
        // int-id validator.
        this.RuleFor(x => x.TaskGroupOnNA).SetValidator(referencedEntityIntFilterValidator);
        this.RuleFor(x => x.TaskGroupOnNo).SetValidator(referencedEntityIntFilterValidator);
        this.RuleFor(x => x.TaskGroupOnYes).SetValidator(referencedEntityIntFilterValidator);
        this.RuleFor(x => x.SubStatusOnNA).SetValidator(referencedEntityIntFilterValidator);
        this.RuleFor(x => x.SubStatusOnNo).SetValidator(referencedEntityIntFilterValidator);
        this.RuleFor(x => x.SubStatusOnYes).SetValidator(referencedEntityIntFilterValidator);
        // The factory builds a validator for the given enum type, so TaskResponse and TaskType
        // each get their own. A new enum field needs its own Create call with its enum type.
        this.RuleFor(x => x.Response).SetValidator(enumFilterValidatorFactory.Create<TaskResponse>());
        this.RuleFor(x => x.TaskType).SetValidator(enumFilterValidatorFactory.Create<TaskType>());
    }
}
