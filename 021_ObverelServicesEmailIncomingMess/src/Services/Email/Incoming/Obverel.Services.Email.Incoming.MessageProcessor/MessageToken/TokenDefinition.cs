namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

/// <summary>
/// UdfId stays null unless passed. The constructor does not check it against Action.
/// </summary>
public class TokenDefinition(string name, TokenAction action, int? udfId = default)
{
	public string Name { get; } = name;

	public TokenAction Action { get; } = action;

	/// <summary>
	/// Required when creating a token that is a UDF
	/// </summary>
	public int? UdfId { get; } = udfId;
}
