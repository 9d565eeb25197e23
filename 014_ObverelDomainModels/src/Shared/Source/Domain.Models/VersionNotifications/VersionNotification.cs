/*
 * A plain record of available, installed and dismissed version strings, links and a flag. Nothing
 * here computes IsNewerVersionAvailable.
 */
namespace Obverel.Domain.Models.VersionNotifications;

public class VersionNotification
{
    public string AvailableVersion { get; set; }
    public string InstalledVersion { get; set; }
    public string DismissedVersion { get; set; }
    public string DownloadUrl { get; set; }
    public string ReleaseNotesUrl { get; set; }
    public string DeploymentEnvironment { get; set; }
    public bool IsNewerVersionAvailable { get; set; }
}
