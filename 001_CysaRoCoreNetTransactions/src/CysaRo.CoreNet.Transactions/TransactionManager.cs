/*
 * Runs caller work inside a new read-committed TransactionScope whose ambient transaction flows
 * across awaits. Each helper gets its scope from CreateScope and disposes it on exit, so work
 * commits only if Complete ran before disposal.
 */
using System.Transactions;

namespace Obverel.Domain.Transactions;

public class TransactionManager : ITransactionManager
{
    public TransactionInformation? LatestTransaction { get; private set; }

    public TransactionScope CreateScope()
    {
        var options = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };

        // RequiresNew starts an independent transaction even inside an outer scope, and async flow
        // keeps Transaction.Current through awaits.
        var scope = new TransactionScope(
            TransactionScopeOption.RequiresNew,
            options,
            TransactionScopeAsyncFlowOption.Enabled);

        // Read after the scope exists, so this captures the new transaction; it is not cleared
        // when the scope ends.
        LatestTransaction = Transaction.Current?.TransactionInformation;

        return scope;
    }

    public void PerformActionInTransaction(Action transactionalAction)
    {
        using TransactionScope scope = CreateScope();
        transactionalAction();
        scope.Complete();
    }

    public void PerformActionInTransaction(Action<Action> transactionalAction)
    {
        using TransactionScope scope = CreateScope();
        // If the action never invokes the passed Complete, disposal rolls the work back.
        transactionalAction(scope.Complete);
    }

    public async Task PerformActionInTransactionAsync(Func<Task> transactionalAction)
    {
        using var scope = CreateScope();

        // An exception here skips Complete, so disposal rolls back.
        await transactionalAction();
        scope.Complete();
    }

    public async Task PerformActionInTransactionAsync(Func<Action, Task> transactionalAction)
    {
        using var scope = CreateScope();
        await transactionalAction(scope.Complete);
    }

    public async Task<TResult> PerformActionInTransactionAsync<TResult>(Func<Task<TResult>> transactionalAction)
    {
        using var scope = CreateScope();

        var returnObject = await transactionalAction();
        scope.Complete();

        return returnObject;
    }

    public async Task<TResult> PerformActionInTransactionAsync<TResult>(Func<Action, Task<TResult>> transactionalAction)
    {
        using var scope = CreateScope();
        return await transactionalAction(scope.Complete);
    }
}
