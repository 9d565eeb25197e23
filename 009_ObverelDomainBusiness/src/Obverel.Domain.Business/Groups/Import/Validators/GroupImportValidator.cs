/*
 * Validates a whole batch of parsed group rows before import. Set-level rules run first, then
 * every row goes through GroupForImportValidator, which is given the user-import, organization and
 * department repositories. Feature flags come from the cached parameters repository, so the
 * department and productivity rules follow the application feature state read at validation time.
 */
using FluentValidation;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models.Group.Import;

namespace Obverel.Domain.Business.Groups.Import.Validators
{
    public class GroupImportValidator : AbstractValidator<ImportGroups>
    {
        public GroupImportValidator(
            IUserImportRepository userImportRepository,
            IOrganizationRepository organizationRepository,
            IDepartmentRepository departmentRepository,
            ICachedParametersRepository cachedParametersRepository
        )
        {
            // The set-level checks sit inside DependentRules, so they run only when Items is
            // non-empty; the per-row RuleForEach below sits outside and runs regardless.
            RuleFor(i => i.Items)
                .NotEmpty()
                .WithMessage("No data provided")
                .DependentRules(() =>
                {
                    // Counts distinct Ids against the total. Ids A, B, A give 2 against 3, so the
                    // batch fails with one message rather than one per row.
                    RuleFor(i => i.Items)
                        .Must(
                            groups =>
                                groups.Select(l => l.Id).Distinct().Count() == groups.Count()
                        )
                        .WithMessage("Duplicate Group Ids are not allowed");

                    // Runs only when some row has DepartmentId above zero; the whole batch then
                    // fails if departments are disabled.
                    RuleFor(i => i.Items)
                        .MustAsync(async (users, token) => await IsDepartmentsEnabled(cachedParametersRepository))
                        .WithMessage("Departments are not enabled but a departmentID was provided")
                        .When(i => i.Items.Any(u => u.DepartmentId > 0));
                
                    RuleFor(i => i.Items)
                        .MustAsync(async (groups, token) => await MustBeAgentOnlyWhenProductivityModeEnabled(groups, cachedParametersRepository))
                        .WithMessage("Group must be Agent when using a Productivity License.");
                });

            RuleForEach(i => i.Items).SetValidator(new GroupForImportValidator(userImportRepository, organizationRepository, departmentRepository));
        }

        private static async Task<bool> IsDepartmentsEnabled(ICachedParametersRepository cachedParametersRepository)
        {
            Models.ApplicationFeatureState applicationFeatureState = await cachedParametersRepository.GetApplicationFeatureState();
            return applicationFeatureState.IsDepartmentsEnabled;
        }

        private static async Task<bool> MustBeAgentOnlyWhenProductivityModeEnabled(IEnumerable<GroupForImport> groups, ICachedParametersRepository cachedParametersRepository)
        {
            Models.ApplicationFeatureState applicationFeatureState = await cachedParametersRepository.GetApplicationFeatureState();

            // True whenever productivity mode is off. Otherwise every row must have IsAgentOnly
            // set, so a single non-agent row fails the batch.
            return !applicationFeatureState.IsProductivityMode ||
                   groups.All(group => group.IsAgentOnly);
        }
    }
}
