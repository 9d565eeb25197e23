using Obverel.Domain.Business.Web.Models;

namespace Obverel.Domain.Business.Web.Interfaces;

public interface ICookieInteractor
{
    void Set(string name, string value, DateTime? expiration = null, string? path = "/", bool? httpOnly = true, bool? isSecure = null);
    /// <summary>
    /// Retrieves a previously set <see cref="Cookie"/> from its name property passed to the <see cref="Set"/> method.
    /// </summary>
    /// <param name="name">The <see cref="Cookie"/>'s name.</param>
    /// <returns>A <see cref="Cookie"/> object. If one is not present in the dictionary, an empty Cookie on which <see cref="bool"/> will return false will be returned.</returns>
    Cookie Get(string name);
    /// <summary>
    /// Attempts to retrieve a <see cref="Cookie"/> based on a given name passed to the <see cref="Set"/> method.
    /// </summary>
    /// <param name="name">The <see cref="Cookie"/>'s name.</param>
    /// <returns>true, if a <see cref="Cookie"/> was found. False, otherwise.</returns>
    bool TryGet(string name, out Cookie cookie);
}
