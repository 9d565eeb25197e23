/*
 * Holds one IssueSubType for reading: an integer key and a name serialized with an empty contract
 * namespace, alongside the extension-data and metadata lists inherited from
 * ReadIssueSubTypeDTOBase.
 */
namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Obverel.API.Data.Models.Infrastructure.Interfaces;

    /// <summary>
    /// Data Transfer Object used to Read or a IssueSubType
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadIssueSubTypeDTO : ReadIssueSubTypeDTOBase, IEntityCommon
    {
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            // ID only aliases IssueSubTypeID, so both serializers skip it and the key appears
            // once.
            get { return this.IssueSubTypeID; }
            set { this.IssueSubTypeID = value; }
        }

        [DataMember]
        public int IssueSubTypeID { get; set; }

        [DataMember]
        public string IssueSubTypeName { get; set; }
    }
}
