using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
	/// Data Transfer Object for Reading ServiceLevelIssues.
	/// </summary> 
	public class ReadServiceLevelIssueDTO 
	: ServiceLevelIssueDTOPropertiesBase,
		IEntityCommon,
		IExtendableDataObject,
		IMetadataDataObject
	{
		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		/// <value>The ID.</value>
		[IgnoreDataMember]
		[XmlIgnore]
		public int ID
		{
			get { return ServiceLevelIssueID; }
			set { ServiceLevelIssueID = value; }
		}

		/// <summary>
		/// Gets or sets the ServiceLevelIssueID.
		/// </summary>
		/// <value>The ServiceLevelIssueID.</value>
		[DataMember]
		public int ServiceLevelIssueID { get; set; }

		/// <summary>
		/// Gets or sets the extension data.
		/// </summary>
		/// <value>The extension data.</value>
		[DataMember]
		[XmlArray(ElementName = "ExtensionData")]
		[XmlArrayItem(ElementName = "Item",Type = typeof(CustomKeyValuePairDataElement))]
		public virtual List<CustomKeyValuePairDataElement> ExtensionData
		{
			get { return _extensionData; }
			set { _extensionData = value; }
		}
		
		private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

		/// <summary>
		/// list of metadata associated with the object
		/// </summary>
		/// <value>The metadata.</value>
		[DataMember]
		[XmlArray(ElementName = "Metadata")]
		[XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
		public virtual List<CustomKeyValuePairDataElement> Metadata
		{
			get { return _metadata; }
			set { _metadata = value; }
		}

		private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();
	}
}
