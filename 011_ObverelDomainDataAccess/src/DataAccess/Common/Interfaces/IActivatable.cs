/*
 * Declares a shared contract for switching a record's active flag on or off by int id.
 */
namespace Obverel.Domain.DataAccess.Repository.Common.Interfaces;

public interface IActivatable
{
    Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId);
}
