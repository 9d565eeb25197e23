/*
 * Extends a queue item with separate legacy content and subject values. These are kept as given,
 * while the base receives the current content and subject. Because the base constructor it uses
 * omits them, carbon-copy addresses and attachments are always null.
 */
using System;
using Obverel.Domain.Common.Infrastructure;
using Obverel.Domain.Models;

namespace Obverel.Services.Email.Incoming.Common;

public class QueueItemQueried(
        Guid? id,
        DateTime? timeAdded,
        int sourceSpecificConfigurationId,
        string contentLegacy,
        string content,
        bool isHtmlContent,
        string subjectLegacy,
        string subject,
        string author,
        string authorName)
    : QueueItem(
        id: id,
        timeAdded: timeAdded,
        sourceSpecificConfigurationId: sourceSpecificConfigurationId,
        content: content,
        isHtmlContent: isHtmlContent,
        subject: subject,
        author: author,
        authorName: authorName)
{
    public string ContentLegacy { get; } = contentLegacy;

    public string SubjectLegacy { get; } = subjectLegacy;
}
