/*
 * Validates a new department: Name must be present, at most 50 characters long and not already
 * used by another department. createMode picks the message prefix, so the same rules report the
 * property and value, or, when items are validated in a collection, the item's index as well.
 */
using FluentValidation;
using Obverel.Domain.Business.Locations.Validators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Departments.Validators
{
    public class CreateDepartmentValidator : AbstractValidator<CreateDepartment>
    {
        public CreateDepartmentValidator(IDepartmentRepository departmentRepository, CreateMode createMode = CreateMode.Single)
        {
            string errorMessagePrefix = _messagePrefixMapping[createMode];

            // WithMessage applies only to the validator just before it, so a null name gets
            // FluentValidation's default NotNull message, and the "is required." text belongs to
            // NotEmpty.
            RuleFor(department => department.Name)
                .MaximumLength(50)
                    .WithMessage(errorMessagePrefix + "must be less than {MaxLength} characters long.")
                .NotNull()
                    .NotEmpty()
                        .WithMessage(errorMessagePrefix + "is required.")
                .MustAsync(async (name, cancellation) =>
                {
                    return await DepartmentNameIsUnique(name, departmentRepository);
                }).WithMessage(errorMessagePrefix + "already exists.");
        }

        /// <summary>
        /// Only Single and Many are mapped, so any other createMode makes the constructor's lookup
        /// throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<CreateMode, string> _messagePrefixMapping = new()
        {
            [CreateMode.Single] = "{PropertyName}: {PropertyValue} ",
            [CreateMode.Many] = "{CollectionIndex}: {PropertyName} ({PropertyValue}) "
        };

        private static async Task<bool> DepartmentNameIsUnique(string name, IDepartmentRepository departmentRepository)
        {
            var existingNamedRelationships = await departmentRepository.Search(new DepartmentFilter
            {
                Name = new StringFilter
                {
                    Type = StringMatchType.Equals,
                    Values = [name]
                }
            });

            // The result is true only when the count is zero; a null search result compares
            // unequal, so the name counts as taken.
            return existingNamedRelationships?.TotalItems == 0;
        }
    }
}
