/*
 * Serializable exception that carries only a message, passed to Exception.
 */
using System;

namespace Obverel.API.Infrastructure
{
    [Serializable]
    public class ListOfInt32FormatException : Exception
    {
        public ListOfInt32FormatException(string message)
            : base(message)
        { }
    }
}
