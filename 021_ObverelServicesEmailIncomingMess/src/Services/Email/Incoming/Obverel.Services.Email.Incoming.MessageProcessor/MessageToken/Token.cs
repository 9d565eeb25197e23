/*
 * A named token with an optional value, rendered as "[[name]]" or "[[name:value]]"; for example
 * ("priority","2") renders "[[priority:2]]".
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

public class Token(string name, string value = "")
{
	public readonly string Name = name;

	public readonly string Value = value;

	public override bool Equals(object? other)
	{
		return other is Token token
			&& token.Name == Name
			&& token.Value == Value;
	}

	public override string ToString()
	{
		var val = string.IsNullOrWhiteSpace(Value) ? "" : ":" + Value;
		return $"[[{Name}{val}]]";
	}

	/// <summary>
	/// The hash comes from the rendered text, so a whitespace-only Value hashes like an empty one
	/// even though Equals tells them apart.
	/// </summary>
	public override int GetHashCode()
	{
		return ToString().GetHashCode();
	}
}
