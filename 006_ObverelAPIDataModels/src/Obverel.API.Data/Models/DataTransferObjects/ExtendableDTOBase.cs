using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obverel.Domain.Models;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Xml.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Class holds common properties and logic that is used to implement <see cref="IExtendableDataObject" /> and <see cref="IMetadataDataObject" /> for DTO objects that support it.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ExtendableDTOBase : IExtendableDataObject
        ,IMetadataDataObject
    {
        #region Instance Fields

        /// <summary>
        /// The virtual member that backs the ExtensionData property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

        /// <summary>
        /// The virtual member that backs the Metadata property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        #endregion

        #region Instance Properties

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

        #endregion
    }
}
