/*
 * Holds one IssueSubType2 for reading: an integer key and a name serialized with an empty contract
 * namespace, alongside the extension-data and metadata lists inherited from
 * ReadIssueSubTypeDTOBase.
 */
namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Obverel.API.Data.Models.Infrastructure.Interfaces;

    /// <summary>
    /// Data Transfer Object used to Read or a IssueSubType2
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadIssueSubType2DTO : ReadIssueSubTypeDTOBase, IEntityCommon
    {
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            // ID only aliases IssueSubType2ID, so both serializers skip it and the key appears
            // once.
            get { return this.IssueSubType2ID; }
            set { this.IssueSubType2ID = value; }
        }

        [DataMember]
        public int IssueSubType2ID { get; set; }

        [DataMember]
        public string IssueSubType2Name { get; set; }
    }
}
