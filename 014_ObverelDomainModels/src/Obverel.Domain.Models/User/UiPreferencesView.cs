/*
 * User interface preferences together with the number of the user who owns them.
 */
namespace Obverel.Domain.Models.User;

public class UiPreferencesView : UiPreferences
{
    public int UserIid { get; set; }
}
