/*
 * A user property that claims can be mapped to, with an id, a name and an enabled flag. The nested
 * UserPropertyId enum numbers fifteen properties from 1 to 15.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obverel.Domain.Models.AuthenticationProvider;

[ExcludeFromCodeCoverage]
public class MappableUserProperty
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public bool Enabled { get; set; }

    /// <summary>
    /// Values start at 1, so default(UserPropertyId), which is 0, names no member.
    /// </summary>
    public enum UserPropertyId
    {
        FirstName = 1,
        LastName = 2,
        DisplayName = 3,
        Address1 = 4,
        Address2 = 5,
        City = 6,
        State = 7,
        Zip = 8,
        Country = 9,
        Email = 10,
        Pager = 11,
        Phone = 12,
        UDF1 = 13,
        UDF2 = 14,
        UDF3 = 15
    }
}
