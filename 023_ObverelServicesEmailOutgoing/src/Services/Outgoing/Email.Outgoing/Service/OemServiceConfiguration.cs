namespace Obverel.Services.Email.Outgoing.Service;

/// <summary>
/// The settings of the outgoing email service, bound from the "oem" configuration section.
/// </summary>
public class OemServiceConfiguration
{
    /// <summary>
    /// The path of the EmailConfiguration.xml file listing the sites to process.
    /// </summary>
    public string PathToConfigurationFile { get; set; }

    /// <summary>
    /// The service version; only the sites configured with this version are processed.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Whether the SMTP conversations are written to the log.
    /// </summary>
    public bool IsSmtpProtocolLoggingEnabled { get; set; }

    /// <summary>
    /// Whether the service stops after one pass over the sites instead of polling.
    /// </summary>
    public bool RunOnce { get; set; }
}
