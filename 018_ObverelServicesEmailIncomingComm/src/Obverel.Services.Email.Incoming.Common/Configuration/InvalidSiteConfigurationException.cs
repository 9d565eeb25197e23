/*
 * Internal exception that ConfigurationReader throws when no usable connection string is found.
 */
using System;

namespace Obverel.Services.Email.Incoming.Common.Configuration
{
  internal class InvalidSiteConfigurationException : Exception
  {
    public InvalidSiteConfigurationException(string message) : base(message)
    {
    }
  }
}
