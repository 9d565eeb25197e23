/*
 * Holds one IssueSubType3 for reading: an integer key and a name serialized with an empty contract
 * namespace, alongside the extension-data and metadata lists inherited from
 * ReadIssueSubTypeDTOBase.
 */
namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Obverel.API.Data.Models.Infrastructure.Interfaces;

    /// <summary>
    /// Data Transfer Object used to Read or a IssueSubType3
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadIssueSubType3DTO : ReadIssueSubTypeDTOBase, IEntityCommon
    {
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            // ID only aliases IssueSubType3ID, so both serializers skip it and the key appears
            // once.
            get { return this.IssueSubType3ID; }
            set { this.IssueSubType3ID = value; }
        }

        [DataMember]
        public int IssueSubType3ID { get; set; }

        [DataMember]
        public string IssueSubType3Name { get; set; }
    }
}
