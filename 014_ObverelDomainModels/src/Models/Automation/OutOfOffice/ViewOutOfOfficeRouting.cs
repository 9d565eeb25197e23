/*
 * Display form of out-of-office routing. The unavailable user and both routing targets are
 * ReferencedUser objects; the event, duration and date fields match QueriedOutOfOfficeRouting.
 */
using System;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Models.Automation.OutOfOffice;

public class ViewOutOfOfficeRouting
{
    public int UnavailableId { get; set; }
    public int EventId { get; set; }
    public int DurationMinutes { get; set; }
    public ReferencedUser? UnavailableUser { get; set; }
    public ReferencedUser? RouteAssignmentTo { get; set; }
    public ReferencedUser? RouteEmailTo { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}
