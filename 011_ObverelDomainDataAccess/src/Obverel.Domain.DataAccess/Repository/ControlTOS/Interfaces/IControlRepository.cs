/*
 * A single parameterless read of the Control model.
 */
using Obverel.Domain.Models.ControlTOS;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.ControlTOS.Interfaces
{
    public interface IControlRepository
    {
        Task<Control> Get();
    }
}
