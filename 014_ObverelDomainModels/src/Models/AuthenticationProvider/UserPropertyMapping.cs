/*
 * Maps a provider claim to a mappable user property by its integer id, with a modifier and a
 * CanDelete flag; Id may be null.
 */
using System;

namespace Obverel.Domain.Models.AuthenticationProvider;

public class UserPropertyMapping
{
    public Guid? Id { get; set; }
    public Guid AuthenticationProviderId { get; set; }
    public string Claim { get; set; } = null!;
    public int MappableUserPropertyId { get; set; }
    public string ModifiedBy { get; set; } = null!;
    public bool CanDelete { get; set; }
}
