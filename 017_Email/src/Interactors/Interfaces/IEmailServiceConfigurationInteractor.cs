/*
 * Loads the email configuration, then uses that loaded object to answer two questions: the
 * outgoing polling interval in milliseconds, and which sites take part in outgoing email
 * processing.
 */
using System.Collections.Generic;
using Obverel.Services.Email.Common.Configuration;

namespace Obverel.Services.Email.Common.Interactors.Interfaces
{
    public interface IEmailServiceConfigurationInteractor
    {
        EmailConfiguration ReadEmailConfigurationFromConfigurationFile();
        double ReadOutgoingEmailServicePollingIntervalAsMilliseconds(EmailConfiguration emailConfiguration);
        IEnumerable<Site> RetrieveSiteInstancesConfiguredForOutgoingEmailProcessing(EmailConfiguration emailConfiguration);
    }
}
