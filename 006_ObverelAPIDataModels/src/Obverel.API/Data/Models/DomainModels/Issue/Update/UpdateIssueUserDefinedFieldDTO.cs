using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Provides the means to UPDATE one or more User Defined field records for a specific Issue.
    /// </summary>
    [DataContract(Namespace = "")]
    public class UpdateIssueUserDefinedFieldDTO : IssueUserDefinedFieldDTOBase
    {
        [DataMember]
        public int IssueNumber { get; set; }
    }
}
