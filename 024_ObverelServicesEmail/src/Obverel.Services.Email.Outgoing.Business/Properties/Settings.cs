using MimeKit;

namespace Obverel.Services.Email.Outgoing.Business.Properties;

/// <summary>
/// The application settings of the outgoing email business layer, with their default values.
/// </summary>
public sealed class Settings
{
    /// <summary>
    /// The settings instance in use.
    /// </summary>
    public static Settings Default { get; } = new();

    /// <summary>
    /// The content transfer encoding applied to the messages sent.
    /// </summary>
    public ContentEncoding MessageContentTransferEncoding { get; set; } = ContentEncoding.Default;
}
