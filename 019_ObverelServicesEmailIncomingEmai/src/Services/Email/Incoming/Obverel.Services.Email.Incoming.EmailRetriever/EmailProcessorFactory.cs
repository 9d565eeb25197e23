/*
 * Builds a new email processor for one mailbox on each call. Its retriever, loop checker, mapper
 * and error notifier are built through ActivatorUtilities, so the mailbox settings are passed in
 * explicitly and every other constructor parameter comes from the container. The mailbox's server
 * type decides which retriever is built.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Models;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    /// <summary>
    /// Builds the <see cref="EmailProcessor"/> of one mailbox, with the retriever of its server type,
    /// from the services of the site's container.
    /// </summary>
    public class EmailProcessorFactory : IEmailProcessorFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public EmailProcessorFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        public IEmailProcessor GetEmailProcessorForMailbox(MailServerRetrievalSettings mailbox)
        {
            // Every part gets the same mailbox object, and ActivatorUtilities matches it to the
            // constructor parameter of its type. The four parts built here go to the processor's
            // constructor as explicit arguments.
            return Create<EmailProcessor>(mailbox, CreateRetriever(mailbox), Create<LoopViolationChecker>(mailbox),
                Create<EmailMapper>(mailbox), Create<EmailErrorNotifier>(mailbox));
        }

        private IEmailRetriever CreateRetriever(MailServerRetrievalSettings mailbox)
        {
            // The match is exact and case-sensitive. "pop" and "gmailpop" both give a PopRetriever
            // and differ only in the MailKit wrapper. "POP" or a null server type falls to the
            // discard arm and throws ServerNotSupportedException.
            return mailbox.ServerType switch
            {
                "pop" => Create<PopRetriever>(mailbox, Create<MailKitPopWrapper>(mailbox)),
                "gmailpop" => Create<PopRetriever>(mailbox, Create<MailKitGmailPopWrapper>(mailbox)),
                "o365" => Create<O365Retriever>(mailbox, _serviceProvider.GetRequiredService<IGraphApiFactory>()
                    .GetGraphApiInteractorForApplicationId(mailbox.Office365ApplicationId)),
                _ => throw new ServerNotSupportedException($"The mailbox server type ({mailbox.ServerType}) is not supported.")
            };
        }

        private T Create<T>(params object[] arguments) => ActivatorUtilities.CreateInstance<T>(_serviceProvider, arguments);
    }
}
