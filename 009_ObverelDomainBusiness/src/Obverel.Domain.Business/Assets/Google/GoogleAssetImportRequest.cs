/*
 * Options for one Google Workspace device import: the provider, which device kinds to fetch, and
 * an optional oldest-sync cutoff.
 */
using System;

namespace Obverel.Domain.Business.Assets.Google
{
    public class GoogleAssetImportRequest
    {
        public Guid ProviderId { get; set; }
        public DateTime? OldestSyncDate { get; set; } = null;
        public bool ImportChromeDevices { get; set; } = true;
        public bool ImportMobileDevices { get; set; } = true;
    }
}
