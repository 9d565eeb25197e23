/*
 * A record of one received message in the incoming queue and its processing state. New instances
 * default to Status 4, StatusCount 1, and zero issue and attachment counts. Their strings start
 * empty rather than null.
 */
using System;

namespace Obverel.Domain.Models;

public class IncomingMessageQueueAndStatus
{
    public Guid Id { get; set; }
    public string AccountId { get; set; } = string.Empty;
    public string ReceivedFrom { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string SubjectLegacy { get; set; } = string.Empty;
    public int? IssueNumber { get; set; } = 0;
    public int Status { get; set; } = 4;
    public string StatusMessage { get; set; } = string.Empty;
    public int? StatusCount { get; set; } = 1;
    public DateTime TimeAdded { get; set; }
    public DateTime? TimeProcessed { get; set; }
    public int? AttachmentCount { get; set; } = 0;
    public string[]? Attachments { get; set; }
}
