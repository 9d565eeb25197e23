/*
 * Turns a queued email body into the HTML or encoded text stored on an issue. Plain text is first
 * converted to HTML, and then all content goes through the same pipeline. It is parsed into an
 * HtmlAgilityPack document, passed through three fixed transforms and the exclude-text transform,
 * written back out and stripped of newlines. The entry points differ in whether they produce the
 * body, the preamble naming the mailbox and sender, or both. Each ends in
 * ConvertToSystemRichTextSetting, which picks the output form from a repository parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Transforms;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public class MessageBodyProcessor : IMessageBodyProcessor
{
    private readonly ILogger<MessageBodyProcessor> _logger;
    private readonly List<Func<HtmlDocument, HtmlDocument>> _htmlTransformations;
    private readonly IParametersRepository _parametersRepository;
    private readonly IRemoveExcludeText _removeExcludeText;

    public MessageBodyProcessor(ILogger<MessageBodyProcessor> logger, IRemoveExcludeText removeExcludeTextTransform, IParametersRepository parametersRepository)
    {
        _logger = logger;
        _parametersRepository = parametersRepository;

        // The transforms are applied in list order, each receiving the previous one's output
        // document, so reordering changes what each transform sees.
        _htmlTransformations = new()
        {
            NormalizeSpecialCharactersInHtmlDocument.Transform,
            RemoveNamespacesFromHtml.Transform,
            HtmlWhiteBlackLists.Transform
        };

        _removeExcludeText = removeExcludeTextTransform;
    }

    public async Task<string> ProcessHtml(QueueItem queueItem)
    {
        string outgoingMessage = await GetTransformedMessageContentAsHtml(queueItem);

        outgoingMessage = RemoveNewLinesFromFinalHtml.Transform(outgoingMessage);

        return await ConvertToSystemRichTextSetting(outgoingMessage);
    }

    /// <summary>
    /// Produces the preamble alone; with an empty body it ends in the two br tags.
    /// </summary>
    public async Task<string> GetMessagePreamble(MailboxSettings settings, QueueItem queueItem)
    {
        string webFormattedMessageContentAsHtml = GetMessageWithPreamble(settings, queueItem, string.Empty);

        return await ConvertToSystemRichTextSetting(webFormattedMessageContentAsHtml);
    }

    /// <summary>
    /// Newlines are stripped before the preamble is prepended, so the preamble's own markup never
    /// passes through the transforms.
    /// </summary>
    public async Task<string> PrepareMessageContentForIssue(MailboxSettings settings, QueueItem queueItem)
    {
        string transformedMessageContentAsHtml = await GetTransformedMessageContentAsHtml(queueItem);

        transformedMessageContentAsHtml = RemoveNewLinesFromFinalHtml.Transform(transformedMessageContentAsHtml);

        var webMailFormattedMessageContentAsHtml = GetMessageWithPreamble(settings, queueItem, transformedMessageContentAsHtml);

        return await ConvertToSystemRichTextSetting(webMailFormattedMessageContentAsHtml);
    }

    /// <summary>
    /// The parameter is read on each call. When the rich text editor is enabled, the HTML is kept
    /// and only the additional characters become entities. Otherwise the HTML is reduced to text
    /// with HtmlToText, encoded by the legacy encoder and then given the same entity conversion.
    /// </summary>
    private async Task<string> ConvertToSystemRichTextSetting(string message)
    {
        return (await _parametersRepository.IsRichTextEditorEnabled()) 
            ? ConvertCodeUnitsOver255AndSurrogatePairsToHtmlUnicodeEntities(message) 
            : RemediateAspVsDotNetHtmlEncode.ConvertAdditionalCharactersToHtmlUnicodeEntitiesDoneByAspButNotDotNet(
                Obverel.Domain.Encoding.LegacyEncoding.StringAsHtml.Encode(new HtmlToText().ConvertHtml(message)));
    }

    private string ConvertCodeUnitsOver255AndSurrogatePairsToHtmlUnicodeEntities(string partiallyHtmlEncodedValue)
    {
        return RemediateAspVsDotNetHtmlEncode.ConvertAdditionalCharactersToHtmlUnicodeEntitiesDoneByAspButNotDotNet(partiallyHtmlEncodedValue);
    }

    /// <summary>
    /// The mailbox user name is inserted as is, while the author fields are HTML-encoded. For
    /// example, with SubmitAsUserId set, Author "sender" and a blank AuthorName, the result starts
    /// "&lt;b&gt;Received From:&lt;/b&gt; sender Submitted by direct email to". With SubmitAsUserId
    /// blank, the Received From part is left out.
    /// </summary>
    private static string GetMessageWithPreamble(MailboxSettings settings, QueueItem queueItem,
        string messageContent)
    {
        messageContent =
            "Submitted by direct email to " + settings.UserName + ".<br><br>" + messageContent;
        
        if (!string.IsNullOrWhiteSpace(settings.SubmitAsUserId))
        {
            string authorAndName = string.IsNullOrWhiteSpace(queueItem.AuthorName)
                ? ""
                : $" ({WebUtility.HtmlEncode(queueItem.AuthorName)})";

            messageContent = $"<b>Received From:</b> {WebUtility.HtmlEncode(queueItem.Author)}{authorAndName} {messageContent}";
        }

        return messageContent;
    }

    /// <summary>
    /// A null Content is treated as empty, so both paths receive a string.
    /// </summary>
    private async Task<string> GetTransformedMessageContentAsHtml(QueueItem queueItem)
    {
        //  The content from the QueueItem
        string messageContent = queueItem.Content ?? string.Empty;

        string transformedMessageContent;
        //  If the queueItem is set to HTML, we'll need to do additional work
        if (queueItem.IsHtmlContent)
        {
            transformedMessageContent = await TransformHtmlDescription(messageContent);
        }
        //  Otherwise, convert the plain text to HTML first
        else
        {
            transformedMessageContent = await TransformTextDescription(messageContent);
        }

        return transformedMessageContent;
    }

    private async Task<string> TransformHtmlDescription(string messageContent)
    {
        _logger.LogTrace("Before HTML transformations: {@messageBody}", new{messageContent});
        
        #region Clean up HTML

        // OptionWriteEmptyNodes affects how empty elements are written back out by WriteTo below.
        var doc = new HtmlDocument{OptionWriteEmptyNodes = true};
        doc.LoadHtml(messageContent);

        doc = _htmlTransformations.Aggregate(doc,(current, transformation) => transformation(current));
        // Runs after the three list transforms and receives their combined result.
        doc = await _removeExcludeText.Transform(doc);
        #endregion

        var transformedMessageContent = doc.DocumentNode.WriteTo();
        
        _logger.LogTrace("After HTML transformations: {@messageBody}", new{transformedMessageContent});
        
        return transformedMessageContent;
    }

    private async Task<string> TransformTextDescription(string messageContent)
    {
        _logger.LogTrace("Before text transformations: {@messageBody}", new{messageContent});
        
        // Plain text re-enters the HTML path, so it gets the same cleanup and exclude-text removal
        // as HTML mail.
        var convertPlainTextToHtml = ConvertPlainTextToHtml.Transform(messageContent);
        
        _logger.LogTrace("After text transformations: {@messageBody}", new{convertPlainTextToHtml});
        
        return await TransformHtmlDescription(convertPlainTextToHtml);
    }
}
