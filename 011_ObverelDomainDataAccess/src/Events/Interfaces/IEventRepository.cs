/*
 * Asynchronous event operations: creating an event from individual fields and getting an int back,
 * linking an event id to an issue number or a user id, looking up an issue's event by subtype,
 * deleting, and reading an out-of-office assignment for an assignee.
 */
using Obverel.Domain.DataAccess.Models.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Events.Interfaces
{
    public interface IEventRepository
    {
        Task<int> CreateEvent( 
                            string eventType,
                            string subType,
                            string title,
                            string? description,
                            DateTime startDate,
                            string? note,
                            int firstRemCount,
                            string firstRemPeriod,
                            string recurrence,
                            bool emailNotification,
                            string initiatingUser,
                            CancellationToken cancellationToken);

        Task<string> GetOutOfOfficeAssignment(string assignedTo, CancellationToken cancellationToken);

        Task SetIssueEvent(int eventId, int issueNumber, CancellationToken cancellationToken);

        Task SetUserEvent(int eventId, string userId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the other members it takes no CancellationToken, and its int? result can be null.
        /// </summary>
        Task<int?> GetEventIdForIssue(int issueNumber, EventSubType eventSubType);
        Task DeleteEvent(int eventId, CancellationToken cancellationToken);
    }

}
