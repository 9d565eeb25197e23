/*
 * Validates a custom-record filter by passing each column filter to a shared child validator: the
 * integer Id filter goes to the injected int validator, and the fifty text columns, Field1 through
 * Field50, go to the injected string validator. Any rules the generic base class declares are
 * registered first, because its constructor runs before this one.
 */
using FluentValidation;
using Obverel.Domain.Models.CustomRecordTable;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.CustomRecordTables.Validators;

public class CustomRecordFilterValidator :
    FilterValidator<CustomRecordsFilter, CustomRecordSortOptions>
{
    /// <summary>
    /// Each injected validator is reused for every property of its type. Changing either one
    /// changes the checks on all columns of that type.
    /// </summary>
    public CustomRecordFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator)
    {
        // SetValidator runs the child validator against the nested filter object. When the
        // property is null, FluentValidation skips the child, so an absent column filter passes.
        // Child errors carry a property path prefixed by the column name, such as Id followed by
        // the inner member.
        RuleFor(t => t.Id).SetValidator(intValidator);
        // Every text column gets the same rule. A column added to the filter model is not checked
        // until a matching line is added here.
        RuleFor(t => t.Field1).SetValidator(stringValidator);
        RuleFor(t => t.Field2).SetValidator(stringValidator);
        RuleFor(t => t.Field3).SetValidator(stringValidator);
        RuleFor(t => t.Field4).SetValidator(stringValidator);
        RuleFor(t => t.Field5).SetValidator(stringValidator);
        RuleFor(t => t.Field6).SetValidator(stringValidator);
        RuleFor(t => t.Field7).SetValidator(stringValidator);
        RuleFor(t => t.Field8).SetValidator(stringValidator);
        RuleFor(t => t.Field9).SetValidator(stringValidator);
        RuleFor(t => t.Field10).SetValidator(stringValidator);
        RuleFor(t => t.Field11).SetValidator(stringValidator);
        RuleFor(t => t.Field12).SetValidator(stringValidator);
        RuleFor(t => t.Field13).SetValidator(stringValidator);
        RuleFor(t => t.Field14).SetValidator(stringValidator);
        RuleFor(t => t.Field15).SetValidator(stringValidator);
        RuleFor(t => t.Field16).SetValidator(stringValidator);
        RuleFor(t => t.Field17).SetValidator(stringValidator);
        RuleFor(t => t.Field18).SetValidator(stringValidator);
        RuleFor(t => t.Field19).SetValidator(stringValidator);
        RuleFor(t => t.Field20).SetValidator(stringValidator);
        RuleFor(t => t.Field21).SetValidator(stringValidator);
        RuleFor(t => t.Field22).SetValidator(stringValidator);
        RuleFor(t => t.Field23).SetValidator(stringValidator);
        RuleFor(t => t.Field24).SetValidator(stringValidator);
        RuleFor(t => t.Field25).SetValidator(stringValidator);
        RuleFor(t => t.Field26).SetValidator(stringValidator);
        RuleFor(t => t.Field27).SetValidator(stringValidator);
        RuleFor(t => t.Field28).SetValidator(stringValidator);
        RuleFor(t => t.Field29).SetValidator(stringValidator);
        RuleFor(t => t.Field30).SetValidator(stringValidator);
        RuleFor(t => t.Field31).SetValidator(stringValidator);
        RuleFor(t => t.Field32).SetValidator(stringValidator);
        RuleFor(t => t.Field33).SetValidator(stringValidator);
        RuleFor(t => t.Field34).SetValidator(stringValidator);
        RuleFor(t => t.Field35).SetValidator(stringValidator);
        RuleFor(t => t.Field36).SetValidator(stringValidator);
        RuleFor(t => t.Field37).SetValidator(stringValidator);
        RuleFor(t => t.Field38).SetValidator(stringValidator);
        RuleFor(t => t.Field39).SetValidator(stringValidator);
        RuleFor(t => t.Field40).SetValidator(stringValidator);
        RuleFor(t => t.Field41).SetValidator(stringValidator);
        RuleFor(t => t.Field42).SetValidator(stringValidator);
        RuleFor(t => t.Field43).SetValidator(stringValidator);
        RuleFor(t => t.Field44).SetValidator(stringValidator);
        RuleFor(t => t.Field45).SetValidator(stringValidator);
        RuleFor(t => t.Field46).SetValidator(stringValidator);
        RuleFor(t => t.Field47).SetValidator(stringValidator);
        RuleFor(t => t.Field48).SetValidator(stringValidator);
        RuleFor(t => t.Field49).SetValidator(stringValidator);
        // Rules on different properties do not stop one another by default, so failures from Id
        // and all fifty text columns collect into one validation result.
        RuleFor(t => t.Field50).SetValidator(stringValidator);
    }
}
