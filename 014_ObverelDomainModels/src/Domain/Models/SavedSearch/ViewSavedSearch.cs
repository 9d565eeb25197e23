/*
 * A saved search summary: id, name, owning user id and whether it is shared.
 */
namespace Obverel.Domain.Models.SavedSearch;

public class ViewSavedSearch
{
    public ViewSavedSearch()
    {
    }

    public int Id { get; set; }
    public string Name { get; set; }
    public string UserId { get; set; }
    public bool IsShared { get; set; }        
}
