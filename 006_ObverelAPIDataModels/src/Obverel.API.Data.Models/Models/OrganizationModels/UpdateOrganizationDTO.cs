/*
 * Serializes an organization update with its key and ObveRelUser, and exposes the key again as the
 * ID of IEntityCommon.
 */
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.DataModels.DTOs;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obverel.API.Data.Models.Models.OrganizationModels
{
    [DataContract(Namespace = "")]
    public class UpdateOrganizationDTO : OrganizationDTOPropertiesBase, IEntityCommon
    {
        /// <summary>
        /// ID reads and writes OrganizationID and is skipped by both serializers, so the key
        /// appears only once in the output.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            get { return OrganizationID; }
            set { OrganizationID = value; }
        }

        [DataMember]
        public int OrganizationID { get; set; }
        [DataMember]
        public string ObveRelUser { get; set; }
    }
}
