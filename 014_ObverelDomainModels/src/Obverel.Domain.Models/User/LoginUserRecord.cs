namespace Obverel.Domain.Models.User;

/// <summary>
/// The user properties that spRetrieveUserPropertiesForSessionStorage returns for the session.
/// </summary>
public class LoginUserRecord
{
}
