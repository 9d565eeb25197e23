/*
 * Holds only the author, time added and source configuration id of a queued email.
 */
using System;

namespace Obverel.Services.Email.Incoming.Common;

public class QueueItemSummary(string author, DateTime? timeAdded, int sourceSpecificConfigurationId)
{
    public string Author { get; } = author;

    public DateTime? TimeAdded { get; } = timeAdded;

    public int SourceSpecificConfigurationId { get; } = sourceSpecificConfigurationId;
}
