/*
 * Ties the shared root-filter validation to class filters by passing the injected ClassFilter
 * validator to the base, adding no rules of its own.
 */
using FluentValidation;
using Obverel.Domain.Models.Classes;

namespace Obverel.Domain.Business.Classes.Validators
{
    public class RootClassFilterValidator : AdvancedRootFilterValidator<ClassRootFilter,ClassFilter , ClassSortOptions>
    {
        public RootClassFilterValidator(IValidator<ClassFilter> advancedFilterValidator) : base(advancedFilterValidator)
        {
        }
    }
}
