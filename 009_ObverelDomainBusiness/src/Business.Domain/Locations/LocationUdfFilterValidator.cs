/*
 * Binds the generic UDF filter validator to ILocationUdfFilter, handing it the locations
 * repository and the string, date and int filter validators.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;

namespace Obverel.Domain.Business.Locations;

public class LocationUdfFilterValidator : AbstractUdfFilterValidator<ILocationUdfFilter>
{
    /// <summary>
    /// Adds no rules of its own: each dependency is passed straight to the base constructor.
    /// </summary>
    public LocationUdfFilterValidator(ILocationsRepository udfDefinitionRetriever, 
        IValidator<StringFilter> stringFilterValidator, IValidator<DateFilter> dateFilterValidator, IValidator<IntFilter> intFilterValidator) : base(udfDefinitionRetriever,stringFilterValidator,dateFilterValidator,intFilterValidator)
    {
    }
}
