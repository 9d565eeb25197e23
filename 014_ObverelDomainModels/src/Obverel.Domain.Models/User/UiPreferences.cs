namespace Obverel.Domain.Models.User;

/// <summary>
/// The user interface preferences of a user, kept as a JSON document.
/// </summary>
public class UiPreferences
{
    public string Preferences { get; set; }
}
