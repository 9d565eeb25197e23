/*
 * Flat query row for out-of-office routing. It gives the unavailable user and the users that
 * assignments and emails are routed to, each as an id, a name and a number, plus the event id,
 * duration in minutes and start and end dates. ViewOutOfOfficeRouting holds the same data with
 * each user folded into a ReferencedUser.
 */
using System;

namespace Obverel.Domain.Models.Automation.OutOfOffice;

public class QueriedOutOfOfficeRouting
{
    public int UnavailableId { get; set; }
    public int EventId { get; set; }
    public int DurationMinutes { get; set; }
    public string? UnavailableUserId { get; set; }
    public string? UnavailableUserName { get; set; }
    public int UnavailableUserNbr { get; set; }
    public string? RouteAssignmentToUserId { get; set; }
    public string? RouteAssignmentToUserName { get; set; }
    public int RouteAssignmentToUserNbr { get; set; }
    public string? RouteEmailToUserId { get; set; }
    public string? RouteEmailToUserName { get; set; }
    public int RouteEmailToUserNbr { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}
