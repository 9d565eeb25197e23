using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Business.Organizations.Validators;

/// <summary>
/// Filter validator for Organizations.
/// </summary>    
public class OrganizationFilterValidator : FilterValidator<OrganizationFilter, OrganizationSortOptions>
{
    /// <summary>
    /// The constructor for the OrganizationFilterValidator.
    /// 
    /// For each available field for filtering/sorting, the validator will apply a field filter validator
    /// based on the filter type.
    /// </summary>
    /// <param name="udfValidator"> Field Filter validator for User Defined Field filters.</param>
    /// <param name="intValidator"> Field Filter validator for Int filters.</param>
    /// <param name="stringValidator"> Field Filter validator for String filters.</param>    
    public OrganizationFilterValidator(
       IValidator<IOrganizationUdfFilter> udfValidator,
       IValidator<IntFilter> intValidator,
       IValidator<StringFilter> stringValidator
       )
    {
        // Set validator for UDF Filters. 
        RuleForEach(o => o.Udfs).SetValidator(udfValidator);

        // Set validator for Int type filters.
        RuleFor(o => o.Id).SetValidator(intValidator);

        // Set validator for String type filters.
        RuleFor(o => o.Name).SetValidator(stringValidator);
        RuleFor(o => o.SiteTitle).SetValidator(stringValidator);
        RuleFor(o => o.ContactPerson).SetValidator(stringValidator);
        RuleFor(o => o.Email).SetValidator(stringValidator);
        RuleFor(o => o.Phone).SetValidator(stringValidator);
        RuleFor(o => o.Address1).SetValidator(stringValidator);
        RuleFor(o => o.Address2).SetValidator(stringValidator);
        RuleFor(o => o.City).SetValidator(stringValidator);
        RuleFor(o => o.State).SetValidator(stringValidator);
        RuleFor(o => o.Zip).SetValidator(stringValidator);
        RuleFor(o => o.WebAddress).SetValidator(stringValidator);
        RuleFor(o => o.EmailDomain).SetValidator(stringValidator);
        RuleFor(o => o.ReplyToEmailName).SetValidator(stringValidator);
        RuleFor(o => o.ReplyToEmailAddress).SetValidator(stringValidator);
        RuleFor(o => o.Note).SetValidator(stringValidator);        
    
        // Set validator for custom filters.
        RuleFor(o => o.ContactUserNumber).SetValidator(intValidator);        
    }
}
