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
    /// Base Class for all DTOs that hold a Class as a 'primary' object.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ClassDTOBase : DTOBase
    {
        // NOTE: There are no specializations or additional properties required, but this class does exist (1) for conceptual completeness, and (2) to hold DataContract and perhaps a few future properties.
    }

    /// <summary>
    /// Base Class for all DTOs that hold a Class as a 'primary' object.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ClassDTOPropertiesBase : ClassDTOBase
    {
        /// <summary>
        /// The name of the Class
        /// </summary>
        [DataMember]
        public string ClassName { get; set; }

        /// <summary>
        /// The order that the Class is to be displayed, relative to the other Classes in the system.
        /// </summary>
        [DataMember]
        public double? DisplayOrder { get; set; }

        /// <summary>
        /// Indicates whether or not this Organization Class is in active use or not...
        /// </summary>
        [DataMember]
        public bool? IsActive { get; set; }
    }

    /// <summary>
    /// The class that should be used for retrieving / reading Class data from the system.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadClassDTO : ClassDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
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
        /// Gets/Sets the Class ID of the Class being specified.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID { get { return this.ClassID; } set { this.ClassID = value; } }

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
        /// Gets/Sets the Class ID of the Class being specified.
        /// </summary>
        [DataMember]
        public int ClassID { get; set; }
    }
}
