/*
 * Two parameterless reads: the hours-of-operation view and the holiday dates as a list of DateTime
 * values.
 */
using Obverel.Domain.Models.HoursOfOperations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.HoursOfOperation
{
    public interface IHoursOfOperationRepository
    {
        Task<ViewHoursOfOperation> GetHoursOfOperation();
        Task<IList<DateTime>> GetHolidays();

    }

}
