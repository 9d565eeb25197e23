/*
 * Checks that TransactionManager commits the ambient transaction only when the action calls its
 * completion callback, and rolls back otherwise or when an async action throws, reading the
 * outcome from a RecordingResource enlisted inside the action.
 */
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
            // Enlisting after the yield needs the ambient transaction to flow across the await.
            await Task.Yield();
            resource.Enlist();
            throw new InvalidOperationException();
        }));

        Assert.Equal("rollback", resource.Outcome);
    }
}
