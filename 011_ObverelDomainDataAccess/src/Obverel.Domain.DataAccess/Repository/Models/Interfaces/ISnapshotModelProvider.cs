using System.Threading.Tasks;
using Obverel.Domain.Models.Localization.Snapshots;

namespace Obverel.Domain.DataAccess.Repository.Models.Interfaces
{
    /// <summary>
    /// Provides methods for retrieving or generating data related to translation or localization snapshots.
    /// When implemented, this interface encapsulates the logic for interacting with data sources or services
    /// that manage snapshots, offering an abstraction for tasks such as retrieving existing snapshot data 
    /// or creating new snapshots based on specified parameters.
    /// </summary>
    public interface ISnapshotModelProvider
    {
        /// <summary>
        /// Retrieves the active translation snapshot for a specified model type.
        /// </summary>
        /// <param name="modelType">The entity type (e.g., "issue_form") to retrieve the active snapshot for.</param>
        /// <returns>A <see cref="TranslationSnapshot"/> object containing the active snapshot data, including metadata and snapshot content, or null if no active snapshot is found.</returns>
        Task<TranslationSnapshot?> GetActiveTranslationSnapshotAsync(string modelType);
    }

}
