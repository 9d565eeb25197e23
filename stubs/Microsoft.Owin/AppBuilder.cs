// Stand-in for Microsoft.Owin.Builder.AppBuilder (Microsoft.Owin is not served here): holds the middleware chain
// that Startup adds and builds it, in order, in front of the application's own last step.
using Microsoft.Owin;
using Owin;

namespace Microsoft.Owin.Builder;

public class AppBuilder : IAppBuilder
{
    private readonly List<(Type Type, object[] Args)> _middleware = new();

    public IAppBuilder Use(object middleware, params object[] args)
    {
        // Only a Type works here, unlike Katana's AppBuilder, which also takes delegates and
        // instances.
        _middleware.Add(((Type)middleware, args));
        return this;
    }

    /// <summary>Builds the pipeline: each middleware wraps the next one, the last wraps <paramref name="application"/>.</summary>
    public OwinMiddleware Build(OwinMiddleware application)
    {
        OwinMiddleware next = application;
        for (int i = _middleware.Count - 1; i >= 0; i--)
        {
            next = (OwinMiddleware)Activator.CreateInstance(_middleware[i].Type, new object[] { next }.Concat(_middleware[i].Args).ToArray());
        }

        return next;
    }
}
