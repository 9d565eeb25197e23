/*
 * Defines FluentValidation rules for solution models. Create input gets length and null limits;
 * updates reuse those rules and add an Id rule. Search filters pass each field to an injected
 * validator for its filter type, and the root filter validator hands the solution filter validator
 * to its base class.
 */
using FluentValidation;
using Obverel.Domain.Models.Solutions;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Solutions.Validators;

public class SolutionBaseValidator : AbstractValidator<SolutionBase>
{
	public SolutionBaseValidator()
	{
		// In FluentValidation, Length skips null values, so the NotNull rules below are what
		// reject a missing Name or Description. An empty name fails (length 0 is below 1), and a
		// 51-character name fails the upper bound.
		RuleFor(solution => solution.Name).Length(1, 50);
			RuleFor(solution => solution.Description).Length(1, 2000);
			RuleFor(solution => solution.Name).NotNull();
			RuleFor(solution => solution.Description).NotNull();
			
	}
}


public class SolutionFilterValidator : AdvancedFilterValidator<SolutionFilter>
	{
		public SolutionFilterValidator(IValidator<StringFilter> stringValidator, IValidator<IntFilter> intValidator, IValidator<DateFilter> dateValidator, IValidator<FloatFilter> floatValidator)
		{
			// Each filter field is checked by the validator for its filter type: int for ids,
			// string for text and user names, date for dates, and float for DisplayOrder.
			RuleFor(t => t.Id).SetValidator(intValidator);
			RuleFor(t => t.Iid).SetValidator(intValidator);
			RuleFor(t => t.CreatedByUserIid).SetValidator(intValidator);
			RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
			RuleFor(t => t.Name).SetValidator(stringValidator);
			RuleFor(t => t.Description).SetValidator(stringValidator);
			RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);
			RuleFor(t => t.CreatedBy).SetValidator(stringValidator);
			RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
			RuleFor(t => t.ModifiedBy).SetValidator(stringValidator);
			RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
		}
	}

	public class RootSolutionFilterValidator : AdvancedRootFilterValidator<SolutionRootFilter, SolutionFilter, SolutionSortOptions>
	{
		public RootSolutionFilterValidator(IValidator<SolutionFilter> advancedFilterValidator)
			: base(advancedFilterValidator)
		{
		}
	}

    public class UpdateSolutionValidator : AbstractValidator<UpdateSolution>
    {
        public UpdateSolutionValidator()
        {
            // Include applies every rule in SolutionBaseValidator, so updates are held to the same
            // name and description limits as creates.
            Include(new SolutionBaseValidator());
            RuleFor(solution => solution.Id).NotNull();
        }
    }
