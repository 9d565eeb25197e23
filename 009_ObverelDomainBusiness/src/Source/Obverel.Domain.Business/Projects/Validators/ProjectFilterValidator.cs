/*
 * Declares FluentValidation rules for a project filter. Each filterable project property is handed
 * to the injected validator for its value type: int, string, date, float or boolean. One shared
 * validator per type therefore holds the checks, and this class only maps properties to them. All
 * rules are registered in the constructor from the validators passed in.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Business.Common;
using Obverel.Domain.Models.Projects;

namespace Obverel.Domain.Business.Projects.Validators
{
  public class ProjectFilterValidator : FilterValidator<ProjectFilter, ProjectSortOptions>
  {
    /// <summary>
    /// A property added to ProjectFilter gets no checks from this class until a RuleFor line maps
    /// it here.
    /// </summary>
    public ProjectFilterValidator(
      IValidator<StringFilter> stringValidator,
      IValidator<IntFilter> intValidator,
      IValidator<DateFilter> dateValidator,
      IValidator<FloatFilter> floatValidator,
      IValidator<BooleanFilter> boolValidator)
    {
      // Filter by Int
      RuleFor(t => t.Iid).SetValidator(intValidator);
      // A child validator set with SetValidator is skipped by FluentValidation when the property
      // is null, so a filter the caller left out passes.
      RuleFor(t => t.Id).SetValidator(intValidator);

      // Filter by String
      RuleFor(t => t.Description).SetValidator(stringValidator);
      RuleFor(t => t.Code).SetValidator(stringValidator);
      RuleFor(t => t.Title).SetValidator(stringValidator);

      // Filter by Int
      RuleFor(t => t.ManagerIid).SetValidator(intValidator);
      RuleFor(t => t.OrganizationIid).SetValidator(intValidator);
      RuleFor(t => t.LocationIid).SetValidator(intValidator);

      // Filter by Boolean
      RuleFor(t => t.IsOpen).SetValidator(boolValidator);

      // Filter by Date
      RuleFor(t => t.CloseDate).SetValidator(dateValidator);
      RuleFor(t => t.OpenDate).SetValidator(dateValidator);
      RuleFor(t => t.TargetDate).SetValidator(dateValidator);

      // Filter by Boolean
      RuleFor(t => t.IsExclusiveToProjectMembers).SetValidator(boolValidator);

      // Filter by Int
      RuleFor(t => t.CategoryIid).SetValidator(intValidator);

      // Filter by Date
      RuleFor(t => t.RequiredByDate).SetValidator(dateValidator);

      // Filter by Float
      RuleFor(t => t.EstimatedHours).SetValidator(floatValidator);
      // Hours, budgets and the completion percentage all share the float validator, so this class
      // adds no range that applies only to percentages.
      RuleFor(t => t.ActualHours).SetValidator(floatValidator);
      RuleFor(t => t.EstimatedBudget).SetValidator(floatValidator);
      RuleFor(t => t.ActualBudget).SetValidator(floatValidator);
      RuleFor(t => t.PercentCompleted).SetValidator(floatValidator);

      // Filter by Int
      RuleFor(t => t.SubstatusIid).SetValidator(intValidator);

      // Filter by String
      RuleFor(t => t.CreatedBy).SetValidator(stringValidator);

      // Filter by Date
      RuleFor(t => t.CreatedDate).SetValidator(dateValidator);

      // Filter by String
      RuleFor(t => t.ModifiedBy).SetValidator(stringValidator);

      // Filter by Date
      RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);

      // Filter by Int
      RuleFor(t => t.CreatedByUserIid).SetValidator(intValidator);
      // User ids are checked as ints, while the CreatedBy and ModifiedBy names above go through
      // the string validator.
      RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
    }
  }
}
