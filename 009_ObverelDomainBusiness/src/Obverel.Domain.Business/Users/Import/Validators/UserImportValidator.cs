/*
 * Validates a batch of user import rows with FluentValidation. The batch-level checks run only
 * once the batch is non-empty: user IDs must be unique, and locations or departments must be
 * enabled in the application feature state whenever any row supplies one. Each row is also
 * validated on its own by UserForImportValidator, which is given the repositories.
 */
using FluentValidation;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models.User.Import;

namespace Obverel.Domain.Business.Users.Import.Validators;

public class UserImportValidator : AbstractValidator<ImportUsers>
{
    public UserImportValidator(IUserImportRepository userImportRepository,
                               IOrganizationRepository organizationRepository,
                               ILocationsRepository locationsRepository,
                               IDepartmentRepository departmentRepository,
                               ICachedParametersRepository cachedParametersRepository
                              )
    {
        // The dependent rules run only when Items passes NotEmpty, so the inner checks never see
        // an empty list.
        RuleFor(i => i.Items)
            .NotEmpty()
            .WithMessage("No data provided")
            .DependentRules(() =>
            {
                // Groups rows by UserID. For example, IDs 5, 7, 5 give a group of two for 5, so
                // the batch fails.
                RuleFor(i => i.Items)
                    .Must(users => users.GroupBy(u => u.UserID).All(g => g.Count() == 1))
                    .WithMessage("Duplicate User Ids are not allowed");

                // The feature state is read only when some row has a non-empty LocationID. The
                // users argument is not used.
                RuleFor(i => i.Items)
                    .MustAsync(async (users, token) => await IsLocationsEnabled(cachedParametersRepository))
                    .When(i => i.Items.Any(u => !string.IsNullOrEmpty(u.LocationID)))
                    .WithMessage("Locations are not enabled but a locationID was provided");

                // A DepartmentID of zero or below counts as not supplied.
                RuleFor(i => i.Items)
                    .MustAsync(async (users, token) => await IsDepartmentsEnabled(cachedParametersRepository))
                    .When(i => i.Items.Any(u => u.DepartmentID > 0))
                    .WithMessage("Departments are not enabled but a departmentID was provided");

                
            });

        // This rule sits outside DependentRules, so the per-row checks are not gated by the
        // NotEmpty result.
        RuleForEach(i => i.Items)
            .SetValidator(new UserForImportValidator(userImportRepository, organizationRepository, locationsRepository, departmentRepository));
    }

    private static async Task<bool> IsLocationsEnabled(ICachedParametersRepository cachedParametersRepository)
    {
        var featureState = await cachedParametersRepository.GetApplicationFeatureState();
        return featureState.IsLocationsEnabled;
    }

    private static async Task<bool> IsDepartmentsEnabled(ICachedParametersRepository cachedParametersRepository)
    {
        var featureState = await cachedParametersRepository.GetApplicationFeatureState();
        return featureState.IsDepartmentsEnabled;
    }
}
