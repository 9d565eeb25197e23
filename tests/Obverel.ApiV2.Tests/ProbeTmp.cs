using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Xunit;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.TestHost;

namespace Obverel.ApiV2.Tests;
public class ListLoggerProvider : ILoggerProvider, ILogger
{
    public static readonly List<string> Lines = new();
    public ILogger CreateLogger(string categoryName) => this;
    public void Dispose() { }
    public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Error;
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    { if (logLevel >= LogLevel.Error) lock (Lines) Lines.Add("   LOG " + formatter(state, exception) + " :: " + exception?.GetBaseException().GetType().Name + " " + exception?.GetBaseException().Message + " @ " + string.Join(" | ", (exception?.GetBaseException().StackTrace ?? "").Split('\n').Take(3))); }
}




public class ProbeTmp : IClassFixture<ApiV2Factory>
{
    private readonly ApiV2Factory _factory;
    public ProbeTmp(ApiV2Factory factory) { _factory = factory; }
    private static readonly List<string> Logged = new();

    static IEnumerable<string> Chain(Exception e) { for (var x = e; x != null; x = x.InnerException) if (x is AutoMapper.AutoMapperMappingException am) yield return am.Types?.SourceType?.Name + "->" + am.Types?.DestinationType?.Name + (am.MemberMap != null ? "." + am.MemberMap.DestinationName : ""); }
    [Fact]
    public async Task Probe()
    {
        var lines = new List<string>();
        var m = typeof(ApiV2Factory).GetMethod("Controller")!;
        foreach (var t in typeof(Program).Assembly.GetTypes().Where(t => typeof(ControllerBase).IsAssignableFrom(t) && !t.IsAbstract))
        foreach (var a in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            var ps = a.GetParameters();
            object[] args;
            if (!typeof(Task).IsAssignableFrom(a.ReturnType)) continue;
            if (ps.All(p => p.ParameterType == typeof(int) || (p.ParameterType.IsClass && p.ParameterType.GetConstructor(Type.EmptyTypes) != null)))
                args = ps.Select(p => p.ParameterType == typeof(int) ? (object)987654 : Activator.CreateInstance(p.ParameterType)).ToArray();
            else { lines.Add($"{t.Name}.{a.Name}: SKIP"); continue; }
            try
            {
                ListLoggerProvider.Lines.Clear();
                var c = m.MakeGenericMethod(t).Invoke(_factory, ["admin"]);
                var task = (Task)a.Invoke(c, args)!;
                await task;
                var r = task.GetType().GetProperty("Result")!.GetValue(task);
                lines.Add($"{t.Name}.{a.Name}: {(r as IStatusCodeActionResult)?.StatusCode} {System.Text.Json.JsonSerializer.Serialize((r as ObjectResult)?.Value)}");
                lines.AddRange(ListLoggerProvider.Lines);
            }
            catch (Exception e) { lines.Add($"{t.Name}.{a.Name}: EXC {e.GetBaseException().GetType().Name} {e.GetBaseException().Message} {string.Join(" <- ", Chain(e))} {e.GetBaseException().StackTrace?.Split((char)10).FirstOrDefault()}"); }
        }
        File.WriteAllLines("/work/scratch/apiv2b/probe.txt", lines);
    }
}
