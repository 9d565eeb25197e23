/*
 * Internal exception whose public Message field hides Exception.Message. The parameterless
 * constructor leaves the field null and the base message at its default.
 */
using System;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Exceptions
{
    class UnknownTokenDefinitionException : Exception
    {
        public string Message;

        public UnknownTokenDefinitionException()
        {
        }

        public UnknownTokenDefinitionException(string message) : base(message)
        {
            Message = message;
        }

        public UnknownTokenDefinitionException(string message, System.Exception innerException) : base(message, innerException)
        {
            Message = message;
        }


}
}
