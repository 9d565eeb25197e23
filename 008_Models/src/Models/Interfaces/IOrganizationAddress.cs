/*
 * Same shape as the plain address contract, but every field is nullable and State allows only 20
 * characters instead of 50.
 */
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.Interfaces
{
    public interface IOrganizationAddress
    {
        [MaxLength(50)]
        string? AddressLineOne { get; }

        [MaxLength(50)]
        string? AddressLineTwo { get; }

        [MaxLength(50)]
        string? City { get; }

        [MaxLength(20)]
        string? State { get; }

        [MaxLength(20)]
        string? PostalCode { get; }
    }
}
