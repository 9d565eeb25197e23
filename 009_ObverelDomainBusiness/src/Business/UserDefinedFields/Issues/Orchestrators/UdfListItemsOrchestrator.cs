/*
 * Deletes a user-defined list item by passing its id and the acting user's id to the list-items
 * repository. It removes the item from list data first and then from issue data. Both repository
 * calls run inside one action handed to the transaction manager, so they share its transaction
 * scope. Any exception is logged with the item and user ids and then rethrown to the caller.
 */
using Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators.Interfaces;
using Obverel.Domain.Business.UserDefinedFields.Issues.Validators;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using NotSupportedException = System.NotSupportedException;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators;

public class UdfListItemsOrchestrator : IUdfListItemsOrchestrator
{
    private readonly ILogger<UdfListItemsOrchestrator> _logger;
    private readonly ITransactionManager _transactionManager;
    private readonly IUdfListItemsRepository _udfListItemsRepository;

    public UdfListItemsOrchestrator(ILogger<UdfListItemsOrchestrator> logger, 
        ITransactionManager transactionManager,
        IUdfListItemsRepository udfListItemsRepository)
    {
        _logger = logger;
        _transactionManager = transactionManager;
        _udfListItemsRepository = udfListItemsRepository;
    }

    public async Task Delete(int iid, string initiatingUserId)
    {
        try
        {
            _logger.Trace("Deleting UDF List Item with Id of {iid}", iid);

            // Both deletes sit in this one delegate so the transaction manager wraps them
            // together. The list-data delete is awaited before the issue-data delete starts.
            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                _logger.Trace("Deleting UDF List Item {iid} from List Data", iid);
                await _udfListItemsRepository.DeleteListData(iid, initiatingUserId);
                _logger.Trace("Successfully Deleted List Item from List Data");

                _logger.Trace("Deleting UDF List Item {iid} from Issue Data", iid);
                await _udfListItemsRepository.DeleteIssueData(iid, initiatingUserId);
                _logger.Trace("Successfully Deleted List Item from Issue Data");
            });
        }

        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error deleting UDF list item with ID {iid} by user {initiatingUserId}");
            // A bare throw rethrows the original exception with its stack trace after logging, so
            // callers still see the failure.
            throw;
        } 
    }
}
