/*
 * Checks that ConcurrentList recovers when a population fails.
 */
using Obverel.Services.Email.Incoming.Common;
using Xunit;

namespace Obverel.Services.Email.Incoming.Tests;

public class ConcurrentListTests
{
    [Fact]
    public async Task CallerWaitingOnAFailedPopulationPopulatesTheCacheItself()
    {
        var cache = new ConcurrentList<int>();
        var failing = new TaskCompletionSource<IEnumerable<int>>();

        var first = cache.GetOrPopulate(() => failing.Task);
        // Started while the first population is pending; after it fails, only the first caller
        // sees the error and this one populates with 9.
        var second = cache.GetOrPopulate(() => Task.FromResult<IEnumerable<int>>(new[] { 9 }));
        failing.SetException(new InvalidOperationException("database unavailable"));

        await Assert.ThrowsAsync<InvalidOperationException>(() => first);
        Assert.Equal(new[] { 9 }, await second);
    }
}
