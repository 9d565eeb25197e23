// Example host for API v1 (part 003). The product ran it under IIS with the OWIN pipeline; this plays that host:
// it starts the IoC activator (as WebActivator did), calls Startup.Configuration with an OWIN app builder, and serves
// HTTP on 127.0.0.1 through Kestrel, passing every request through the built OWIN chain (licence check first) into
// the Web API HttpServer over the configured HttpConfiguration.
// Start: dotnet run --project examples/ApiV1Host -- http://127.0.0.1:5081
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Owin;
using Microsoft.Owin.Builder;

string url = args.Length > 0 ? args[0] : "http://127.0.0.1:5081";

Obverel.API.Core.IoC.UnityWebApiActivator.Start();
System.Web.HttpContext.Current = new System.Web.HttpContext("127.0.0.1"); // IIS starts the application inside a request context
var appBuilder = new AppBuilder();
new Obverel.API.Startup().Configuration(appBuilder);
OwinMiddleware pipeline = appBuilder.Build(new WebApiMiddleware(new HttpMessageInvoker(new HttpServer(GlobalConfiguration.Configuration))));

var app = WebApplication.Create();
app.Run(async context =>
{
    var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), context.Request.GetEncodedUrl());
    // A body is attached only when a length or a transfer encoding declares one. Without a body,
    // content headers such as Content-Type are dropped below.
    if (context.Request.ContentLength > 0 || context.Request.Headers.TransferEncoding.Count > 0)
    {
        request.Content = new StreamContent(context.Request.Body);
    }

    foreach (var header in context.Request.Headers)
    {
        // HttpRequestMessage rejects content headers such as Content-Type, so those go to the
        // content instead.
        if (!request.Headers.TryAddWithoutValidation(header.Key, (IEnumerable<string>)header.Value))
        {
            request.Content?.Headers.TryAddWithoutValidation(header.Key, (IEnumerable<string>)header.Value);
        }
    }

    var owinContext = new OwinContext(request);
    // A fresh context for each request carries the caller's address and the OWIN context, which
    // code reaches through HttpContext.Current.
    System.Web.HttpContext.Current = new System.Web.HttpContext(context.Connection.RemoteIpAddress?.ToString());
    System.Web.HttpContext.Current.Items[System.Web.OwinHttpContextExtensions.OwinContextKey] = owinContext;
    // Web API looks under this key for the HttpContextBase.
    request.Properties["MS_HttpContext"] = new System.Web.HttpContextWrapper(System.Web.HttpContext.Current);

    await pipeline.Invoke(owinContext);

    HttpResponseMessage response = owinContext.Response;
    context.Response.StatusCode = (int)response.StatusCode;
    foreach (var header in response.Headers.Concat(response.Content?.Headers ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>()))
    {
        context.Response.Headers[header.Key] = header.Value.ToArray();
    }

    // Kestrel frames the body itself, and a copied Transfer-Encoding header would conflict with
    // that framing.
    context.Response.Headers.Remove("Transfer-Encoding");
    if (response.Content != null)
    {
        await response.Content.CopyToAsync(context.Response.Body);
    }
});
app.Run(url);

/// <summary>The last link of the OWIN chain: hands the request to Web API.</summary>
internal sealed class WebApiMiddleware(HttpMessageInvoker webApi) : OwinMiddleware(null)
{
    public override async Task Invoke(IOwinContext context) =>
        context.Response = await webApi.SendAsync(context.Request, CancellationToken.None);
}
