/*
 * Lists the columns a view can be sorted by, with fixed values from 0 to 7.
 */
using System.Diagnostics.CodeAnalysis;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Models;

public enum ViewSortingValue
{
    Subject = 0,
    AccountId = 1,
    DateReceived = 2,
    DateProcessed = 3,
    ReceivedFrom = 4,
    Status = 5,
    Attachments = 6,
    History = 7
}
