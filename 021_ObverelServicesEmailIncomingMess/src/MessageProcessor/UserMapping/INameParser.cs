/*
 * Contract for splitting a name, given with an email address, into first and last parts, and
 * formatting them back.
 */
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.Tests.MessageProcessor.UserMapping;

public interface INameParser
{
    (string firstName, string lastName, NameParser.ParseMethod method) ParseName(string name, string emailAddress);
    /// <summary>
    /// Asynchronous, and the result may be null.
    /// </summary>
    Task<string?> FormatDisplayName(string firstName, string lastName);
}
