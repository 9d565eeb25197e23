using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obverel.DataModels;
using Obverel.Resources.Globalization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Xml.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Base Class for all DTOs that hold a Department as a 'primary' object.
    /// </summary>
    [DataContract(Namespace = "")]
    public class DepartmentDTOBase : DTOBase
    {
        // NOTE: There are no specializations or additional properties required, but this class does exist (1) for conceptual completeness, and (2) to hold DataContract and perhaps a few future properties.
    }

    /// <summary>
    /// Base Class for all DTOs that hold a Department as a 'primary' object.
    /// </summary>
    [DataContract(Namespace = "")]
    public class DepartmentDTOPropertiesBase : DepartmentDTOBase
    {
        /// <summary>
        /// The name of the Department
        /// </summary>
        [DataMember]
        public string DepartmentName { get; set; }

        /// <summary>
        /// Indicates whether or not this Organization Department is in active use or not...
        /// </summary>
        [DataMember]
        public Boolean IsActive { get; set; }

        /// <summary>
        /// Indicates whether customers/users should be able see this department in public screens or not...
        /// </summary>
        [DataMember]
        public Boolean? IsInternal { get; set; }
    }

    /// <summary>
    /// The class that should be used for retrieving / reading Department data from the system.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadDepartmentDTO : DepartmentDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {

        /// <summary>
        /// The virtual member that backs the ExtensionData property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

        /// <summary>
        /// The virtual member that backs the Metadata property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        /// <summary>
        /// Gets/Sets the Department ID of the Department being specified.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID { get { return this.DepartmentID; } set { this.DepartmentID = value; } }

        /// <summary>
        /// Represents a generic container for loosely-typed values that may be added or removed as needed by the system and business process for a given entity. 
        /// </summary>
        [DataMember]
        [XmlArray(ElementName = ("ExtensionData"))]
        [XmlArrayItem(ElementName = ("Item"), Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData
        {
            get
            {
                return this._extensionData;
            }
            set
            {
                this._extensionData = value;
            }
        }

        /// <summary>
        /// Holds a collection of <see cref="CustomKeyValuePairDataElement" /> instances that contain user-driven data representing metadata specific to this object.
        /// </summary>
        /// <value>A <see cref="List{T}" /> of type <see cref="CustomKeyValuePairDataElement" />.</value>
        [DataMember]
        [XmlArray(ElementName = ("Metadata"))]
        [XmlArrayItem(ElementName = ("Item"), Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata
        {
            get
            {
                return this._metadata;
            }
            set
            {
                this._metadata = value;
            }
        }

        /// <summary>
        /// Gets/Sets the Department ID of the Department being specified.
        /// </summary>
        [DataMember]
        public int DepartmentID { get; set; }

    }
}
