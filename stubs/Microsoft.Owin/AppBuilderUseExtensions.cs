// Stand-in for Owin.AppBuilderUseExtensions from Microsoft.Owin (not served here).
namespace Owin;

public static class AppBuilderUseExtensions
{
    public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args) => app.Use(typeof(T), args);
}
