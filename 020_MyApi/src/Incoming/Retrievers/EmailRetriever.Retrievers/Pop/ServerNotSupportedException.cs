/*
 * Thrown when a mail server lacks a capability the retriever depends on, such as POP3 UIDL.
 */
using System;
namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop
{
    public class ServerNotSupportedException : Exception
    {
        public ServerNotSupportedException(string message) : base(message)
        {
        }
    }
}
