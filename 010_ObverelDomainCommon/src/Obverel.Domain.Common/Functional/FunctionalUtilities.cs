/*
 * Provides functional helpers for running code against an IDisposable source, adapting actions
 * into functions, and piping a value into a function. The Using and UsingAsync extensions forward
 * to the GenerateResult methods. Action overloads are first turned into functions that return
 * FunctionalVoidResult.Unit(), so a single Func path serves both. The Map and MapAsync overloads
 * cover plain values, value factories and tasks. Each one resolves or awaits its source before
 * calling the mapper.
 */
namespace Obverel.Domain.Common.Functional;

public static class FunctionalUtilities
{
    public static TResult GenerateResultUsingDisposableSource<TSource, TResult>(Func<TSource> disposableSourceResolverDelegate, Func<TSource, TResult> resultGeneratorDelegate) where TSource : IDisposable
    {
        // The source is disposed when the block exits, even if the generator throws. A lazily
        // evaluated result that still reads the source afterwards would see it already disposed.
        using (var disposableSource = disposableSourceResolverDelegate.Invoke())
        {
            return resultGeneratorDelegate.Invoke(disposableSource);
        }
    }

    public static async Task<TResult> GenerateResultUsingDisposableSourceAsync<TSource, TResult>(Func<TSource> disposableSourceResolverDelegate, Func<TSource, Task<TResult>> resultGeneratorDelegateAsync) where TSource : IDisposable
    {
        using (var disposableSource = disposableSourceResolverDelegate.Invoke())
        {
            // Awaiting inside the using keeps the source alive until the task completes. Returning
            // the task without awaiting would dispose the source while the work is still running.
            return await resultGeneratorDelegateAsync.Invoke(disposableSource);
        }
    }

    public static async Task<TResult> GenerateResultUsingDisposableSourceAsync<TSource, TResult>(Func<Task<TSource>> disposableSourceResolverDelegateAsync, Func<TSource, Task<TResult>> resultGeneratorDelegateAsync) 
        where TSource : IDisposable
    {
        // The source task is awaited first, so the source is only disposed when it was actually
        // produced.
        using (var disposableSource = await disposableSourceResolverDelegateAsync.Invoke())
        {
            return await resultGeneratorDelegateAsync.Invoke(disposableSource);
        }
    }

    public static TResult Using<TSource, TResult>(this Func<TSource> disposableSourceResolverDelegate, Func<TSource, TResult> resultGeneratorDelegate) where TSource : IDisposable
    {
        return GenerateResultUsingDisposableSource(disposableSourceResolverDelegate, resultGeneratorDelegate);
    }

    public static VoidResult Using<TSource>(this Func<TSource> disposableSourceResolverDelegate, Action<TSource> resultGeneratorDelegate) 
        where TSource : IDisposable
    {
        // The action is wrapped by ToFunction so it can reuse the Func-based path. The caller gets
        // the unit VoidResult.
        return GenerateResultUsingDisposableSource(disposableSourceResolverDelegate, resultGeneratorDelegate.ToFunction());
    }

    public static async Task<TResult> UsingAsync<TSource, TResult>(this Func<TSource> disposableSourceResolverDelegate, Func<TSource, Task<TResult>> resultGeneratorDelegateAsync) 
        where TSource : IDisposable
    {
        return await GenerateResultUsingDisposableSourceAsync(disposableSourceResolverDelegate, resultGeneratorDelegateAsync);
    }

    public static Func<VoidResult> ToFunction(this Action action)
    {
        // The returned delegate runs the action only when it is called, not when ToFunction is
        // called.
        return () =>
               {
                   action.Invoke();
                   return FunctionalVoidResult.Unit();
               };
    }

    public static Func<TArgument, VoidResult> ToFunction<TArgument>(this Action<TArgument> action)
    {
        return argument =>
               {
                   action.Invoke(argument);
                   return FunctionalVoidResult.Unit();
               };
    }

    public static TResult Map<TSource, TResult>(this TSource sourceInstance, Func<TSource, TResult> mappingGeneratorDelegate)
    {
        return mappingGeneratorDelegate.Invoke(sourceInstance);
    }

    public static TResult Map<TSource, TResult>(this Func<TSource> sourceInstanceGeneratorDelegate, Func<TSource, TResult> mappingGeneratorDelegate)
    {
        // The source factory runs first, and its value goes straight to the mapper.
        return mappingGeneratorDelegate.Invoke(sourceInstanceGeneratorDelegate.Invoke());
    }

    public static async Task<TResult> MapAsync<TSource, TResult>(this Task<TSource> sourceInstanceGeneratingTask, Func<TSource, Task<TResult>> mappingGeneratorDelegateAsync)
    {
        // The source task is awaited before the mapper runs, so a fault in the source skips the
        // mapper and passes the exception on to the caller.
        return await mappingGeneratorDelegateAsync.Invoke(await sourceInstanceGeneratingTask);
    }

    public static async Task<TResult> MapAsync<TSource, TResult>(this Func<Task<TSource>> sourceInstanceGeneratingTaskDelegate, Func<TSource, Task<TResult>> mappingGeneratorDelegateAsync)
    {
        return await mappingGeneratorDelegateAsync.Invoke(await sourceInstanceGeneratingTaskDelegate.Invoke());
    }

    public static async Task<TResult> MapAsync<TSource, TResult>(this TSource sourceInstance, Func<TSource, Task<TResult>> mappingGeneratorDelegateAsync)
    {
        // A plain value goes straight to an async mapper.
        return await mappingGeneratorDelegateAsync.Invoke(sourceInstance);
    }

    public static async Task<TResult> MapAsync<TSource, TResult>(this Task<TSource> sourceInstanceGeneratingTask, Func<TSource, TResult> mappingGeneratorDelegate)
    {
        // The mapper runs synchronously on the awaited value, and its result is wrapped in the
        // returned task.
        return mappingGeneratorDelegate.Invoke(await sourceInstanceGeneratingTask);
    }
}
