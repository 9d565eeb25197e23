using System.Transactions;
using Xunit;
using TransactionManager = Obverel.Domain.Transactions.TransactionManager;

namespace Obverel.Foundation.Tests;

public class TransactionManagerTests
{
    [Theory]
    [InlineData(true, "commit")]
    [InlineData(false, "rollback")]
    public void CommitsOnlyWhenTheActionCompletesTheScope(bool complete, string outcome)
    {
        var resource = new RecordingResource();

        // The action receives a callback that completes the scope. If the callback is not called,
        // the scope ends uncompleted and rolls back.
        new TransactionManager().PerformActionInTransaction(completeScope =>
        {
            resource.Enlist();
            if (complete) completeScope();
        });

        Assert.Equal(outcome, resource.Outcome);
    }

    [Fact]
    public async Task RollsBackWhenTheAsyncActionThrows()
    {
        var resource = new RecordingResource();

        await Assert.ThrowsAsync<InvalidOperationException>(() => new TransactionManager().PerformActionInTransactionAsync(async () =>
        {
            // The enlistment happens after an await. If the ambient transaction did not flow
            // across it, Transaction.Current would be null and Enlist would throw something other
            // than the expected exception.
            await Task.Yield();
            resource.Enlist();
            throw new InvalidOperationException();
        }));

        Assert.Equal("rollback", resource.Outcome);
    }

    /// <summary>
    /// This resource records whether the transaction delivered commit or rollback. Every handler
    /// calls Done so the transaction can finish.
    /// </summary>
    private sealed class RecordingResource : IEnlistmentNotification
    {
        public string Outcome { get; private set; }

        public void Enlist() => Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None);

        public void Prepare(PreparingEnlistment preparingEnlistment) => preparingEnlistment.Prepared();

        public void Commit(Enlistment enlistment) { Outcome = "commit"; enlistment.Done(); }

        public void Rollback(Enlistment enlistment) { Outcome = "rollback"; enlistment.Done(); }

        public void InDoubt(Enlistment enlistment) => enlistment.Done();
    }
}
