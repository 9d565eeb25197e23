/*
 * Contract for an asynchronous HtmlAgilityPack document transform that removes exclude text.
 */
using HtmlAgilityPack;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms;

public interface IRemoveExcludeText
{
    Task<HtmlDocument> Transform(HtmlDocument document);
}
