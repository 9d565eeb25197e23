/*
 * Carries one queued incoming email as a read-only object. It holds the sender, subject, body, a
 * flag for HTML content, carbon-copy addresses and attachments. All the shorter constructors chain
 * to the ten-argument one. Any of them that leaves out the time added, carbon-copy addresses or
 * attachments passes null for it. CloneWith also builds its copy through the full constructor, so
 * the null-content rule there applies to copies as well.
 */
using System;
using System.Collections.Generic;
using Dapper.Contrib.Extensions;
using Obverel.Domain.Common.Infrastructure;

namespace Obverel.Services.Email.Incoming.Common;

public class QueueItem
{
    /// <summary>
    /// The nullable [Key] is the column Dapper.Contrib uses to find and update the row. Instances
    /// built without an id carry null here.
    /// </summary>
    [Key]
    public Guid? ProcessingId { get; }

    public DateTime? TimeAdded { get; }
    public int SourceSpecificConfigurationId { get; }
    public string Author { get; }
    public string AuthorName { get; }
    public string Subject { get; }
    public string Content { get; }
    public bool IsHtmlContent { get; }
    /// <summary>
    /// This is null whenever a constructor that omits carbon-copy addresses is used. Readers must
    /// check for null before enumerating it.
    /// </summary>
    public IList<CcEmailAddress> CcEmailAddresses { get; }
    public IEnumerable<Attachment> Attachments { get; }

    /// <summary>
    /// A mutable value type with public fields. A default instance has a null Address and a null
    /// Name.
    /// </summary>
    public struct CcEmailAddress
    {
        public string Address;
        public string Name;
    }

    /// <summary>
    /// Only the content is normalised: a null content becomes the empty string. The subject,
    /// author, author name and both collections are stored exactly as given, null included.
    /// </summary>
    public QueueItem(
        Guid? id,
        DateTime? timeAdded,
        int sourceSpecificConfigurationId,
        string content,
        bool isHtmlContent,
        string subject,
        string author,
        string authorName,
        IList<CcEmailAddress> ccEmailAddresses,
        IEnumerable<Attachment> attachments)
    {
        ProcessingId = id;
        TimeAdded = timeAdded;
        SourceSpecificConfigurationId = sourceSpecificConfigurationId;
        Author = author;
        AuthorName = authorName;
        Content = content ?? "";
        IsHtmlContent = isHtmlContent;
        Subject = subject;
        CcEmailAddresses = ccEmailAddresses;
        Attachments = attachments;
    }

    /// <summary>
    /// Keeps the time added but sets both carbon-copy addresses and attachments to null.
    /// </summary>
    public QueueItem(
        Guid? id,
        DateTime? timeAdded,
        int sourceSpecificConfigurationId,
        string content,
        bool isHtmlContent,
        string subject,
        string author,
        string authorName) : this(
        id: id,
        timeAdded: timeAdded,
        sourceSpecificConfigurationId: sourceSpecificConfigurationId,
        content: content,
        isHtmlContent: isHtmlContent,
        subject: subject,
        author: author,
        authorName: authorName,
        ccEmailAddresses: default(IList<CcEmailAddress>),
        attachments: default(IEnumerable<Attachment>))
    {
    }

    /// <summary>
    /// The shortest form leaves the time added, carbon-copy addresses and attachments all null.
    /// </summary>
    public QueueItem(
        Guid? id,
        int sourceSpecificConfigurationId,
        string content,
        bool isHtmlContent,
        string subject,
        string author,
        string authorName) : this(
        id: id,
        timeAdded: default(DateTime?),
        sourceSpecificConfigurationId: sourceSpecificConfigurationId,
        content: content,
        isHtmlContent: isHtmlContent,
        subject: subject,
        author: author,
        authorName: authorName,
        ccEmailAddresses: default(IList<CcEmailAddress>),
        attachments: default(IEnumerable<Attachment>))
    {
    }

    /// <summary>
    /// Keeps the carbon-copy addresses and attachments but leaves the time added null.
    /// </summary>
    public QueueItem(
        Guid? id,
        int sourceSpecificConfigurationId,
        string content,
        bool isHtmlContent,
        string subject,
        string author,
        string authorName,
        IList<CcEmailAddress> ccEmailAddresses,
        IEnumerable<Attachment> attachments) : this(
        id: id,
        timeAdded: default(DateTime?),
        sourceSpecificConfigurationId: sourceSpecificConfigurationId,
        content: content,
        isHtmlContent: isHtmlContent,
        subject: subject,
        author: author,
        authorName: authorName,
        ccEmailAddresses: ccEmailAddresses,
        attachments: attachments)
    {
    }

    /// <summary>
    /// Each argument is passed through Or with the current property as the fallback. The result
    /// then goes through the full constructor, so a content that resolves to null is stored as the
    /// empty string in the copy.
    /// </summary>
    public QueueItem CloneWith(
        Optional<Guid?> newId = default,
        Optional<DateTime?> newTimeAdded = default,
        Optional<int> newSourceSpecificConfigurationId = default,
        Optional<string> newContent = default,
        Optional<bool> newIsHtmlContent = default,
        Optional<string> newSubject = default,
        Optional<string> newAuthor = default,
        Optional<string> newAuthorName = default,
        Optional<IList<CcEmailAddress>> newCcEmailAddresses = default,
        Optional<IEnumerable<Attachment>> newAttachments = default)
        => new (
            id: newId.Or(ProcessingId),
            timeAdded: newTimeAdded.Or(TimeAdded),
            sourceSpecificConfigurationId: newSourceSpecificConfigurationId.Or(SourceSpecificConfigurationId),
            content: newContent.Or(Content),
            isHtmlContent: newIsHtmlContent.Or(IsHtmlContent),
            subject: newSubject.Or(Subject),
            author: newAuthor.Or(Author),
            authorName: newAuthorName.Or(AuthorName),
            ccEmailAddresses: newCcEmailAddresses.Or(CcEmailAddresses),
            attachments: newAttachments.Or(Attachments));
}
