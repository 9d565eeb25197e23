/*
 * Checks an existing organization before it is saved: its Id must match a stored organization, and
 * its Name must not belong to any other organization. The name check fetches organizations whose
 * name contains the candidate, then keeps only exact, case-insensitive matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Organizations.Validators;

/// <summary>
/// Validates an existing organization object.
/// </summary>
public class ExistingOrganizationValidator : BaseOrganizationValidator<ExistingOrganization>
{
    public ExistingOrganizationValidator(IValidator<UserDefinedFieldValue> udfValidator,
        IOrganizationRepository orgRepo)
        : base(udfValidator)
    {
        RuleFor(o => o.Id)        
        .MustAsync(async (id, token) =>
        {
            return await OrganizationExists(id, orgRepo);
        }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing Organization.");

        ValidatorsForUniqueness.IsUnique(RuleFor(o => o.Name), async (org, name) =>
         {
             // A Contains filter also returns broader names such as "Acme Ltd" for "Acme", so the
             // exact match is applied below.
             var orgsWithSameName = await orgRepo.GetPaged(new OrganizationFilter
             {
                 Name = new StringFilter { Type = StringMatchType.Contains, Values = new List<string> { name} }
             });

             // Skipping the organization's own Id lets an unchanged name pass: Id 5 keeping "Acme"
             // fails only if another Id has "acme".
             return !orgsWithSameName.Items.Any(i => i.Id != org.Id && string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));

         }, null);
    }

    /// <summary>
    /// Checks to see if organization that corresponds to organizationId exists.
    /// </summary>
    /// <param name="organizationId"></param>
    /// <param name="organizationRepository"></param>
    /// <returns></returns>
    private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
    {
        var org = await organizationRepository.GetOrganizationAsync(organizationId);

        // A null from the repository means no organization has this Id.
        return org != null;
    }
}
