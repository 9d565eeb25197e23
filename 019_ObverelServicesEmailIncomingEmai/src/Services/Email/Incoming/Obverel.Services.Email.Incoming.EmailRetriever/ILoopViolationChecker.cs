using System;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    /// <summary>
    /// The caller supplies currentTime, and the loop rule's time limit is measured against it.
    /// </summary>
    public interface ILoopViolationChecker
    {
        /// <summary>True when the sender has sent as many emails to the mailbox as the loop rule allows within its time limit.</summary>
        Task<bool> IsLoopViolation(Retrievers.Email emailToCheck, DateTime currentTime);
    }
}
