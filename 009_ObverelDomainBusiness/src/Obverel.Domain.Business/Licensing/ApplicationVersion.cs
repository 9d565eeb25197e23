using Obverel.Domain.Business.Licensing.Interfaces;

namespace Obverel.Domain.Business.Licensing
{
    /// <summary>
    /// The application's installed version, as read from the database for the licence check.
    /// </summary>
    public class ApplicationVersion : IApplicationVersion
    {
        public ApplicationVersion(string versionName, int versionId)
        {
            VersionName = versionName;
            VersionId = versionId;
        }

        public string VersionName { get; }

        public int VersionId { get; }

        public override string ToString() => VersionName;
    }
}
