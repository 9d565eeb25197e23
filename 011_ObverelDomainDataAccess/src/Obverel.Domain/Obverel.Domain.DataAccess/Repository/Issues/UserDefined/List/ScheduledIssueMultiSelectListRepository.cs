/*
 * Configures the shared multi-select list repository base for one entity kind. It passes the fixed
 * entity type id 2 along with the transaction manager, connection and logger, and adds no behavior
 * of its own.
 */
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List
{
    public class ScheduledIssueMultiSelectListRepository : EntityMultiSelectListRepositoryBase, IScheduledIssueMultiSelectListRepository
    {
        private const int _scheduledIssueEntityTypeId = 2;

        public ScheduledIssueMultiSelectListRepository(
            ITransactionManager transactionManager,
            IDbConnection connection,
            ILogger<ScheduledIssueMultiSelectListRepository> logger
            ) : base(
                _scheduledIssueEntityTypeId,
                transactionManager,
                connection,
                logger
                ) { }
    }
}
