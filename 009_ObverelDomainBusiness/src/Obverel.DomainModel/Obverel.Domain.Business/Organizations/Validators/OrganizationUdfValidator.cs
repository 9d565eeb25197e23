/*
 * Validates a user-defined field value against the organization field definitions, using one
 * custom rule applied to the whole value.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Business.Organizations.Validators
{
    public class OrganizationUdfValidator : AbstractValidator<UserDefinedFieldValue>
    {
        public OrganizationUdfValidator(
            IOrganizationRepository organizationRepository)
        {
            // The Lazy defers the repository call until the rule first reads its Value, and that
            // single task is reused by this validator instance afterwards.
            RuleFor(o => o).MustBeValidUdfForEntity(
                new Lazy<System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<UdfDefinition>>>(
                    organizationRepository.GetUdfDefinitions));
        }
    }
}
