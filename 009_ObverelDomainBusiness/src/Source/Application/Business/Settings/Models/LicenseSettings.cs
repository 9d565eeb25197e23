/*
 * Two license flags, filled by GetLicenseSettings from the cached feature state.
 */
namespace Obverel.Domain.Business.Settings.Models
{
	public class LicenseSettings
	{
		public bool UseAutomaticLicenseUpdate { get; set; }
		public bool UseCheckForNewReleases { get; set; }
	}
}
