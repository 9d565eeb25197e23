/*
 * Read-only postal address contract whose MaxLength annotations cap the address lines, city and
 * state at 50 characters and the postal code at 20.
 */
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.Interfaces
{
    public interface IAddress
    {
        [MaxLength(50)]
        string AddressLineOne { get; }

        [MaxLength(50)]
        string AddressLineTwo { get; }

        [MaxLength(50)]
        string City { get; }

        [MaxLength(50)]
        string State { get; }

        [MaxLength(20)]
        string PostalCode { get; }
    }
}
