/*
 * Adapts the shared user-defined-field filter validator to organizations. The organization
 * repository supplies the field definitions, and the string, date and int filter validators are
 * handed to the base, which does the checking.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Organizations.Validators
{
    public class OrganizationUdfFilterValidator : AbstractUdfFilterValidator<IOrganizationUdfFilter>
    {
            /// <summary>
            /// Adds no rules of its own; all filter behaviour comes from the base class.
            /// </summary>
            public OrganizationUdfFilterValidator(
                IOrganizationRepository udfDefinitionRetriever,
                IValidator<StringFilter> stringFilterValidator,
                IValidator<DateFilter> dateFilterValidator,
                IValidator<IntFilter> intFilterValidator) : base(
                    udfDefinitionRetriever,
                    stringFilterValidator,
                    dateFilterValidator,
                    intFilterValidator)
            {
            }
    }
}
