using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Provides the means to DELETE one or more User Defined field records for a specific Issue.
    /// </summary>
    [DataContract(Namespace = "")]
    public class DeleteIssueUserDefinedFieldDTO
    {
        [DataMember]
        public int IssueDataID { get; set; }
    }
}
