using System;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Diagnostics;
using System.Text;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business;

namespace ObveRel.Logging
{
    /// <summary>
    /// A database command interceptor to facilitate easier debugging by optionally writing queries 
    /// and any failures to a provided <see cref="ILogger{IDbCommandInterceptor}"/>.
    /// </summary>
    public class LoggingDbCommandInterceptor: IDbCommandInterceptor
    {

        #region Constructors
        /// <summary>
        /// Instantiates an instance of this class, providing the diagnostic <see cref="ILogger{IDbCommandInterceptor}"/> object in 
        /// which to write the intercepted database command diagnostic information to.
        /// </summary>
        /// <param name="logger">The diagnostic <see cref="ILogger{IDbCommandInterceptor}"/> object in 
        /// which to write the intercepted database command diagnostic information to.</param>
        public LoggingDbCommandInterceptor(ILogger<IDbCommandInterceptor> logger)
        {
            _logger = logger;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The diagnostic <see cref="ILogger{IDbCommandInterceptor}"/> object in which to log intercepted database command diagnostic information to.
        /// </summary>
        private readonly ILogger<IDbCommandInterceptor> _logger;
        #endregion

        #region Private Helper Methods
        private void LogTrace<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext)
        {
            StringBuilder sb = new StringBuilder(command.CommandText.Length + command.Parameters.Count * 500); // Allocate enough space

            sb.AppendLine();
            foreach (DbParameter parameter in command.Parameters)
            {
                sb.AppendFormat("Parameter:  {0} = {1}\n", parameter.ParameterName, parameter.Value ?? string.Empty);
            }

            sb.AppendLine(command.CommandText);

            _logger.Trace(sb.ToString());

        }
        private void LogIfNonAsync<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext)
        {
            if (interceptionContext.IsAsync == false)
            {
                _logger.Warn("Non-async command used:  " + command.CommandText);
            }
        }
        private void LogIfError<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext)
        {
            if (interceptionContext.Exception != null)
            {
                _logger.Error("Command " + command.CommandText + " failed with exception " + interceptionContext.Exception);
            }
        }
        #endregion

        #region IDbCommandInterceptor Members
        /// <summary>
        /// Writes intercepted database command diagnostic information to a provided <see cref="ILogger"/>.
        /// </summary>
        /// <param name="command">The <see cref="DbCommand"/> being executed.</param>
        /// <param name="interceptionContext">The <see cref="DbCommandInterceptionContext{TResult}"/> of the command being executed.</param>
        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            LogTrace(command, interceptionContext);
        }
        /// <summary>
        /// Writes intercepted database command diagnostic information to a provided <see cref="ILogger"/>.
        /// </summary>
        /// <param name="command">The <see cref="DbCommand"/> being executed.</param>
        /// <param name="interceptionContext">The <see cref="DbCommandInterceptionContext{TResult}"/> of the command being executed.</param>
        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            LogIfError(command, interceptionContext);
        }

        /// <summary>
        /// Writes intercepted database command diagnostic information to a provided <see cref="ILogger"/>.
        /// </summary>
        /// <param name="command">The <see cref="DbCommand"/> being executed.</param>
        /// <param name="interceptionContext">The <see cref="DbCommandInterceptionContext{TResult}"/> of the command being executed.</param>
        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            LogIfNonAsync(command, interceptionContext);
        }

        /// <summary>
        /// Writes intercepted database command diagnostic information to a provided <see cref="ILogger"/>.
        /// </summary>
        /// <param name="command">The <see cref="DbCommand"/> being executed.</param>
        /// <param name="interceptionContext">The <see cref="DbCommandInterceptionContext{TResult}"/> of the command being executed.</param>
        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            LogIfError(command, interceptionContext);
        }

        /// <summary>
        /// Writes intercepted database command diagnostic information to a provided <see cref="ILogger"/>.
        /// </summary>
        /// <param name="command">The <see cref="DbCommand"/> being executed.</param>
        /// <param name="interceptionContext">The <see cref="DbCommandInterceptionContext{TResult}"/> of the command being executed.</param>
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            LogIfNonAsync(command, interceptionContext);
        }

        /// <summary>
        /// Writes intercepted database command diagnostic information to a provided <see cref="ILogger"/>.
        /// </summary>
        /// <param name="command">The <see cref="DbCommand"/> being executed.</param>
        /// <param name="interceptionContext">The <see cref="DbCommandInterceptionContext{TResult}"/> of the command being executed.</param>
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            LogIfError(command, interceptionContext);
        }
        #endregion

    }
}
