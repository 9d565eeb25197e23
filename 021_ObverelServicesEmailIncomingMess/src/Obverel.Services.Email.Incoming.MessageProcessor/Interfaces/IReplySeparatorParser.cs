/*
 * Contract for cutting text at a reply separator, removing the separator and everything after it.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IReplySeparatorParser
{
    string RemoveSeparatorAndAnyTextAfter(string text);
}
