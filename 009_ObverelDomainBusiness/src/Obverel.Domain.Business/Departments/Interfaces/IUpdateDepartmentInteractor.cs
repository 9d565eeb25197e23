/*
 * Update interactor contract that adds no members beyond IActiveToggle.
 */
using Obverel.Domain.Business.Common.Interfaces;

namespace Obverel.Domain.Business.Departments.Interfaces;

public interface IUpdateDepartmentInteractor : IActiveToggle
{
}
