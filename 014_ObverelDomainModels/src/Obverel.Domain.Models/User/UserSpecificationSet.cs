using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obverel.Domain.Models.User.Errors;

#nullable enable

namespace Obverel.Domain.Models.User;

/// <summary>
/// An immutable collection of <see cref="UserSpecification"/> objects, with the errors that concern the set as a whole.
/// </summary>
public class UserSpecificationSet : ReadOnlyCollection<UserSpecification>
{
    /// <summary>
    /// One shared empty instance; the set is read-only, so callers cannot alter it.
    /// </summary>
    public static UserSpecificationSet Empty { get; } = new UserSpecificationSet(null);

    /// <summary>
    /// ToList copies the input, so later changes to the source do not show here. A null source
    /// gives an empty set, and null errors give ErrorContainerSet.Empty.
    /// </summary>
    public UserSpecificationSet(IEnumerable<UserSpecification>? userSpecifications, ErrorContainerSet? errorContainerSet = null)
        : base((userSpecifications ?? Enumerable.Empty<UserSpecification>()).ToList())
    {
        Errors = errorContainerSet ?? ErrorContainerSet.Empty;
    }

    public ErrorContainerSet Errors { get; }
}
