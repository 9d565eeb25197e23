/*
 * Exception for a licensing service response, wrapping an inner exception with a message.
 */
using System;

namespace Obverel.Domain.Business.Licensing.LicenseServer.Exceptions
{
    public class InvalidLicensingServiceResponseException : Exception
    {
        public InvalidLicensingServiceResponseException(string message, Exception ex) : base(message, ex) { }
    }
}
