/*
 * Declares a transaction helper that creates scopes, exposes the latest transaction's information,
 * and runs synchronous or asynchronous work in a transaction, with or without a result.
 */
using System.Transactions;

namespace Obverel.Domain.Transactions;

public interface ITransactionManager
{
    TransactionInformation? LatestTransaction { get; }
    TransactionScope CreateScope();
    void PerformActionInTransaction(Action transactionalAction);
    /// <summary>
    /// Overloads taking an Action parameter pass the work the commit callback, so the work decides
    /// whether the transaction completes.
    /// </summary>
    void PerformActionInTransaction(Action<Action> transactionalAction);
    Task PerformActionInTransactionAsync(Func<Task> transactionalAction);
    Task PerformActionInTransactionAsync(Func<Action, Task> transactionalAction);
    Task<TResult> PerformActionInTransactionAsync<TResult>(Func<Task<TResult>> transactionalAction);
    Task<TResult> PerformActionInTransactionAsync<TResult>(Func<Action, Task<TResult>> transactionalAction);
}
