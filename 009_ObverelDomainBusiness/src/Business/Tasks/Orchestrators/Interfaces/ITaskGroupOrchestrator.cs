/*
 * Declares a lookup of the entities that depend on a given task group, returned as DependentEntity
 * items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Models.Dependencies;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Tasks.Orchestrators.Interfaces
{
    public interface ITaskGroupOrchestrator
    {
        Task<IEnumerable<DependentEntity>> GetDependencies(int taskGroupIid, IUserIds initiatingUser);
    }
}
