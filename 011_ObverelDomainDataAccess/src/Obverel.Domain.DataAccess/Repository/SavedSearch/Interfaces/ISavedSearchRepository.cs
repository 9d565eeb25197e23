using Obverel.Domain.Models.SavedSearch;

namespace Obverel.Domain.DataAccess.Repository.SavedSearch.Interfaces;

/// <summary>
/// Read-only here: saved searches are only fetched by int ID.
/// </summary>
public interface ISavedSearchRepository
{
    /// <summary>
    /// Gets a saved search by its ID.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<ViewSavedSearch> GetById(int id);
}
