/*
 * Gets the out-of-office routing view for the user ID being checked.
 */
using Obverel.Domain.Models.Automation.OutOfOffice;

namespace Obverel.Domain.DataAccess.Repository.OutOfOffice.Interfaces;

public interface IOutOfOfficeRepository
{
    Task<ViewOutOfOfficeRouting> GetOutOfOfficeRouting(string userIdToCheck);
}
