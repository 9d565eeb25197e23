/*
 * Checks a location filter with FluentValidation by handing each filterable field to the
 * field-filter validator for its type: string, integer or date. A separate validator checks each
 * user-defined field filter. The base class carries the filter and its sort options as type
 * parameters.
 */
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;

using FluentValidation;

namespace Obverel.Domain.Business.Locations.Validators;

public class LocationFilterValidator : FilterValidator<LocationFilter, LocationSortOptions>
{
    /// <summary>
    /// The four validators are injected, so every field of one type is checked by the same rule
    /// set.
    /// </summary>
    public LocationFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<IntFilter> intValidator,
        IValidator<ILocationUdfFilter> udfValidator)
    {
        // The null-forgiving operator on the later lines only silences compiler warnings and has
        // no effect at run time.
        RuleFor(f => f.Iid).SetValidator(intValidator);

        RuleFor(f => f.Id).SetValidator(stringValidator!);
        RuleFor(f => f.Name).SetValidator(stringValidator!);
        RuleFor(f => f.Address1).SetValidator(stringValidator!);
        RuleFor(f => f.Address2).SetValidator(stringValidator!);
        RuleFor(f => f.City).SetValidator(stringValidator!);
        RuleFor(f => f.State).SetValidator(stringValidator!);
        RuleFor(f => f.Zip).SetValidator(stringValidator!);
        RuleFor(f => f.Country).SetValidator(stringValidator!);
        RuleFor(f => f.Phone).SetValidator(stringValidator!);
        RuleFor(f => f.Phone2).SetValidator(stringValidator!);
        RuleFor(f => f.Fax).SetValidator(stringValidator!);
        RuleFor(f => f.Email).SetValidator(stringValidator!);
        RuleFor(f => f.ContactPerson).SetValidator(stringValidator!);

        RuleFor(f => f.RegionId).SetValidator(intValidator!);
        RuleFor(f => f.OrganizationId).SetValidator(intValidator!);

        // Each audit field pairs a string name, an integer user number and a date filter.
        RuleFor(f => f.CreatedBy).SetValidator(stringValidator!);
        RuleFor(f => f.CreatedByUserNumber).SetValidator(intValidator!);
        RuleFor(f => f.CreatedDate).SetValidator(dateValidator!);

        RuleFor(f => f.ModifiedBy).SetValidator(stringValidator!);
        RuleFor(f => f.ModifiedByUserNumber).SetValidator(intValidator!);
        RuleFor(f => f.ModifiedDate).SetValidator(dateValidator!);

        // The udf validator runs once for each entry, so a null or empty collection adds no
        // errors.
        RuleForEach(u => u.Udfs).SetValidator(udfValidator);
    }
}
