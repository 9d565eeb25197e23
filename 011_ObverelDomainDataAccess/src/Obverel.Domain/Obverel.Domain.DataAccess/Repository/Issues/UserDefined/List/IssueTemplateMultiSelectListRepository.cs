/*
 * Configures the shared multi-select list repository base for one entity kind. It passes the fixed
 * entity type id 1 along with the transaction manager, connection and logger, and adds no behavior
 * of its own.
 */
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List
{
    public class IssueTemplateMultiSelectListRepository : EntityMultiSelectListRepositoryBase, IIssueTemplateMultiSelectListRepository
    {
        private const int _issueTemplateEntityTypeId = 1;

        public IssueTemplateMultiSelectListRepository(
            ITransactionManager transactionManager,
            IDbConnection connection,
            ILogger<IssueTemplateMultiSelectListRepository> logger
            ) : base(
                _issueTemplateEntityTypeId,
                transactionManager,
                connection,
                logger
                ) { }
    }
}
