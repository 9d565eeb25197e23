/*
 * Unit tests for the shared domain helpers. They cover how validation results combine and the
 * exception built from them, and flag combinations of validation categories. They also cover the
 * Throw guards, the functional Using helper and user id normalisation. The rest test the
 * memory-backed and process-scoped cache managers, time zone conversion, and rewriting an
 * expression tree onto another type. Each test builds its own objects, and the memory cache tests
 * name their MemoryCache after the test or class so entries are not shared.
 */
using NSubstitute;
using Obverel.Domain.Common.Exceptions;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Functional;
using Obverel.Domain.Common.Infrastructure.Caching;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Linq;
using Obverel.Domain.Common.Resolvers.User;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Domain.Models.User.Interfaces;
using System.Linq.Expressions;
using Xunit;
using static Obverel.Domain.Common.Validation.DTOValidationResult;

namespace Obverel.Domain.Common.Tests;

public class ValidationResultTests
{
    [Fact]
    public void ResultsAreValidOnlyWhileEmptyAndTheMostSevereCategoryIsReported()
    {
        var results = new DTOValidationResults();
        // A result set with no entries counts as valid.
        Assert.True(results.IsValid);

        results.ValidationResults.Add(new DTOValidationResult { Category = Categories.PropertyValidationFailure, Severity = Severities.Low, Message = "first" });
        var other = new DTOValidationResults();
        other.ValidationResults.Add(new DTOValidationResult { Category = Categories.NotFound, Severity = Severities.High, Message = "second" });
        // The merged set holds both entries in this order, and the exception message joins them
        // with Environment.NewLine in that same order.
        results.Concat(other);

        var exception = results.GenerateDTOValidationException();
        Assert.False(results.IsValid);
        // The category comes from the High severity entry, NotFound, not from the Low entry that
        // was added first.
        Assert.Equal(Categories.NotFound, exception.Category);
        Assert.Equal($"first{Environment.NewLine}second", exception.Message);
    }

    [Fact]
    public void CombinedCategoriesDoNotMatchAnotherCategory()
    {
        // Two flags are ORed together; the asserts guard against the combined value equalling some
        // single other category.
        var combined = Categories.Cache | Categories.DataAnnotations;

        Assert.NotEqual(Categories.NotFound, combined);
        Assert.NotEqual(Categories.NoEntityInstanceExists, combined);
    }

    [Fact]
    public void ThrowRaisesItsExceptionTypeOnlyWhenTheTestFails()
    {
        // A non-blank value passes without throwing, so the message argument is only used on
        // failure.
        Throw.IfIsNullEmptyOrWhiteSpace("value", "unused");

        Assert.Equal("missing", Assert.Throws<NullException>(() => Throw.IfIsNull(null, "missing")).Message);
        // A single space counts as blank and raises the more specific exception type.
        Assert.Throws<NullEmptyOrWhiteSpaceException>(() => Throw.IfIsNullEmptyOrWhiteSpace(" ", "blank"));
    }
}

public class FunctionalResultTests
{
    /// <summary>
    /// Records whether Dispose was called so the test can see when disposal happened.
    /// </summary>
    private sealed class Source : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
    }

    [Fact]
    public void UsingRunsTheActionAndDisposesTheSource()
    {
        var source = new Source();
        // Starts as true so the assert below only passes if the action actually ran and saw the
        // source still open.
        var wasDisposedDuringAction = true;
        Func<Source> resolver = () => source;

        var result = resolver.Using(s => { wasDisposedDuringAction = s.IsDisposed; });

        Assert.False(wasDisposedDuringAction);
        Assert.True(source.IsDisposed);
        // Using hands back the unit value rather than anything produced by the action.
        Assert.Equal(FunctionalVoidResult.Unit(), result);
    }
}

public class UserIdResolutionTests
{
    private sealed record ResolvableUser(string ResolvableUserId, string UserId) : IUserIdResolvableUser;

    [Fact]
    public void SpacesBecomeDotsAndOtherInvalidCharactersBecomeUnderscores()
    {
        var resolver = new UserIdResolver(Substitute.For<ITracingInteractor>());

        // Both users start with no user id, and the callback copies each one with the resolved id
        // set. "Jane Doe#1" has its space turned into a dot and its # into an underscore. The
        // second id shows that dots, hyphens, parentheses, @ and underscores are kept unchanged.
        var resolved = resolver.Resolve(new[] { new ResolvableUser("Jane Doe#1", null), new ResolvableUser("a.b-c(d)@e_f", null) },
            (user, userId) => user with { UserId = userId });

        Assert.Equal(new[] { "Jane.Doe_1", "a.b-c(d)@e_f" }, resolved.Select(u => u.UserId));
    }
}

public class CachingOptionTests
{
    [Fact]
    public void AnElementIsGeneratedOncePerKeyUntilRemoved()
    {
        var cacheManager = new CacheManager(new System.Runtime.Caching.MemoryCache(nameof(CachingOptionTests)));
        var generated = 0;
        // The counter makes each generator run visible, since its new value is what the cache
        // hands back.
        var options = cacheManager.GenerateCacheOptions("key", () => ++generated);

        Assert.Equal(1, cacheManager.AddOrRetrieveExistingFromCache(options));
        Assert.Equal(1, cacheManager.AddOrRetrieveExistingFromCache(options));

        // After removing the key, the next read runs the generator again and gets 2.
        cacheManager.RemoveFromCacheBykey("key");
        Assert.Equal(2, cacheManager.AddOrRetrieveExistingFromCache(options));
    }

    [Fact]
    public async Task AFailedGenerationIsNotKept()
    {
        var cacheManager = new CacheManager(new System.Runtime.Caching.MemoryCache(nameof(AFailedGenerationIsNotKept)));
        var calls = 0;
        var options = cacheManager.GenerateCacheOptions("key", async () =>
        {
            // Yielding first makes the exception surface from the awaited task rather than
            // synchronously; call 1 throws and call 2 returns 2.
            await Task.Yield();
            return ++calls == 1 ? throw new InvalidOperationException() : calls;
        });

        await Assert.ThrowsAsync<InvalidOperationException>(() => cacheManager.AddOrRetrieveExistingFromCacheAsync(options));
        // The second read runs the generator again and returns 2, so the faulted first attempt was
        // not kept under the key.
        Assert.Equal(2, await cacheManager.AddOrRetrieveExistingFromCacheAsync(options));
    }

    [Fact]
    public void AScopedElementLivesOnlyAsLongAsItsScope()
    {
        var scopeManager = new CacheScopeManager();
        var inner = Substitute.For<ICacheManager>();
        // The inner manager is a fake, so anything served inside the scope must come from the
        // scoped manager itself.
        var cacheManager = new ProcessScopedCacheManager(inner, scopeManager);
        var generated = 0;
        var options = new CacheElementGeneratorOptions<int> { CacheKeyGeneratorFunction = () => "key", CacheElementGeneratorFunction = () => ++generated };

        using (scopeManager.BeginScope())
        {
            Assert.Equal(1, cacheManager.AddOrRetrieveExistingFromCache(options));
            // The second read inside the scope returns the same 1 without regenerating.
            Assert.Equal(1, cacheManager.AddOrRetrieveExistingFromCache(options));
        }

        Assert.False(scopeManager.IsActive);
        // With the scope disposed and inactive, this read goes to the inner fake. The check below
        // sees exactly one call, so the inner manager was never asked while the scope was open.
        cacheManager.AddOrRetrieveExistingFromCache(options);
        inner.Received(1).AddOrRetrieveExistingFromCache(options);
    }

    [Fact]
    public void AScopedElementWhoseGenerationFailedIsGeneratedAgain()
    {
        var scopeManager = new CacheScopeManager();
        var cacheManager = new ProcessScopedCacheManager(Substitute.For<ICacheManager>(), scopeManager);
        var calls = 0;
        var options = new CacheElementGeneratorOptions<int> { CacheKeyGeneratorFunction = () => "key", CacheElementGeneratorFunction = () => ++calls == 1 ? throw new InvalidOperationException() : calls };

        using (scopeManager.BeginScope())
        {
            Assert.Throws<InvalidOperationException>(() => cacheManager.AddOrRetrieveExistingFromCache(options));
            // The first call throws, and the second regenerates and yields 2, so the failure was
            // not stored in the scope.
            Assert.Equal(2, cacheManager.AddOrRetrieveExistingFromCache(options));
        }
    }
}

public class DateConversionTests
{
    [Fact]
    public void ATimeConvertsIntoAZoneThatObservesDaylightSavingTime()
    {
        var summerNoonUtc = new DateTimeOffset(2024, 7, 1, 12, 0, 0, TimeSpan.Zero);

        // Noon UTC on 1 July falls in British Summer Time, UTC+1, so the converted local time is
        // 13:00.
        Assert.Equal(new DateTime(2024, 7, 1, 13, 0, 0), summerNoonUtc.ConvertFromTimeZone("GMT Standard Time"));
    }
}

public class LinqConversionTests
{
    public class Stored { public string Name { get; set; } = ""; }

    public class Shown { public string Name { get; set; } = ""; }

    [Fact]
    public void AConditionNamingAStaticMemberIsConvertedToTheOtherType()
    {
        // string.Empty is a static field, so the tree holds a member access with no instance;
        // conversion must keep it while retargeting s.Name from Stored to Shown.
        Expression<Func<Stored, bool>> named = s => s.Name != string.Empty;

        var converted = named.Convert<Stored, Shown>().Compile();

        Assert.True(converted(new Shown { Name = "Acme" }));
        // A default Shown has an empty Name, so the converted predicate is false.
        Assert.False(converted(new Shown()));
    }
}
