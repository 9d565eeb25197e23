namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Data Transfer Object used to Delete an Issue
    /// </summary>
    [DataContract(Namespace = "")]
    public class DeleteIssueDTO : IssueDTOBase
    {
        /// <summary>
        /// Gets or sets IssueNumber.
        /// </summary>
        [DataMember]
        public int IssueNumber { get; set; }
    }
}
