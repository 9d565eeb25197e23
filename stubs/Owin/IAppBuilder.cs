// Stand-in for the OWIN package (Owin.IAppBuilder), which is not served here: the application builder that
// an OWIN Startup class adds its middleware to.
namespace Owin;

public interface IAppBuilder
{
    /// <summary>Adds a middleware (a type, created with the given arguments) to the end of the pipeline.</summary>
    IAppBuilder Use(object middleware, params object[] args);
}
