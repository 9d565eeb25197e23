/*
 * A check for whether a user has any reminders on a date, and a nullable read of one calendar
 * event by id.
 */
using Obverel.Domain.DataAccess.Models;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface ICalendarRepository
    {
        Task<bool> DoesUserHaveAnyReminders(string userId, DateTime date);
        public Task<CalendarEvent?> GetEventById(int id);
    }
}
