namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Data Transfer Object used for searching Issues.
    /// </summary>
    [DataContract(Namespace = "")]
    public class SearchIssueDTO : SearchQueryDTOBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether Notes should be included within the results.
        /// </summary>
        [DataMember]
        public bool CanIncludeNotes { get; set; }
    }
}
