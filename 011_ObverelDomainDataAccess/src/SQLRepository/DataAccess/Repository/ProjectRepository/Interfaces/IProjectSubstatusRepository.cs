/*
 * Project substatus repository, adding no members beyond IActivatable.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.ProjectSubstatusRepository.Interfaces;

public interface IProjectSubstatusRepository : IActivatable
{
}
