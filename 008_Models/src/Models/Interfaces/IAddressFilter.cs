using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.Interfaces
{
    /// <summary>
    /// Interface for filtering address.
    /// </summary>
    public interface IAddressFilter
    {
        /// <summary>
        /// Gets the string criteria for AddressLineOne.
        /// </summary>
        [SwaggerSchema("Criteria for address one field")]
        StringCriteriaDTO AddressLineOne { get; }

        /// <summary>
        /// Gets the string criteria for AddressLineTwo.
        /// </summary>
        [SwaggerSchema("Criteria for address two field")]
        StringCriteriaDTO AddressLineTwo { get; }

        /// <summary>
        /// Gets the string criteria for City.
        /// </summary>
        [SwaggerSchema("Criteria for city")]
        StringCriteriaDTO City { get; }

        /// <summary>
        /// Gets the string criteria for State.
        /// </summary>
        [SwaggerSchema("Criteria for state")]
        StringCriteriaDTO State { get; }

        /// <summary>
        /// Gets the string criteria for PostalCode.
        /// </summary>
        [SwaggerSchema("Criteria for zip code")]
        StringCriteriaDTO PostalCode { get; }
    }
}
