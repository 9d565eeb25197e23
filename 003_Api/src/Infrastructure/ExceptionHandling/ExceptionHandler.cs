using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.ExceptionHandling;
using Obverel.Domain.Models;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// Represents a handler for all exceptions.
    /// </summary>
    public class ExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// This method handles asynchronously uncaught exceptions and converts them to custom descriptive application models.
        /// 
        /// Note: Any special methods should be implemented in the derived method HandleCore().
        /// </summary>
        /// <param name="context">Currently used to determine if this exceptionhandler is appropriate for this use case.</param>
        /// <param name="cancellationToken">Provided for managing tasks which were paused manually and/or due to a time limit.</param>
        public virtual Task HandleAsync(ExceptionHandlerContext context, CancellationToken cancellationToken)
        {
            if (!this.ShouldHandle(context)) return Task.FromResult(0);
            return this.HandleAsyncCore(context, cancellationToken);
        }
        /// <summary>
        /// This method handles the core of uncaught exceptions by converting them into custom application models.
        /// 
        /// Note: This method contains no special implementation which needs to run on the UI thread as no UI updates
        /// need to take place when errors occur normally.  As a result the method is not wrapped in Dispatcher call and is not marked as an
        /// async Task type.
        /// </summary>
        /// <param name="context">Currently used to determine if this exceptionhandler is appropriate for this use case.</param>
        /// <param name="cancellationToken">Provided for managing tasks which were paused manually and/or due to a time limit.</param>
        public virtual Task HandleAsyncCore(ExceptionHandlerContext context, CancellationToken cancellationToken)
        {
            this.HandleCore(context);
            return Task.FromResult(0);
        }

        /// <summary>
        /// This method handles uncaught exceptions in a synchronous method where typically this implementation is overridden by a derived type.
        /// </summary>
        /// <param name="context">Currently used to determine if this exceptionhandler is appropriate for this use case.</param>
        public virtual void HandleCore(ExceptionHandlerContext context) { }

        /// <summary>
        /// This method contains an extended kind of validation which returns whether or not, based on the exception context, the exception handling code should actually handle the exception.
        /// </summary>
        /// <param name="context">Provided for containing information about the current context and exceptions encountered.</param>
        public virtual bool ShouldHandle(ExceptionHandlerContext context)
        {
            return context != null && context.CatchBlock != System.Web.Http.ExceptionHandling.ExceptionCatchBlocks.HttpServer;
        }
    }
}
