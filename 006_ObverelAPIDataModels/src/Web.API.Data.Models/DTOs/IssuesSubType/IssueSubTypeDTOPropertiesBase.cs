namespace Obverel.DataModels.DTOs
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Data Transfer Object to be used as the base for Issue Sub Type DTOs
    /// </summary>
    [DataContract(Namespace = "")]
    public class IssueSubTypeDTOPropertiesBase : IssueSubTypeDTOBase
    {
        /// <summary>
        /// Gets or sets parent ID.
        /// </summary>
        [DataMember]
        public int ParentID { get; set; }

        /// <summary>
        /// Gets or sets display order.
        /// </summary>
        [DataMember]
        public float? DisplayOrder { get; set; }

        /// <summary>
        /// Gets or sets creator Id
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets date of creation
        /// </summary>
        [DataMember]
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the modifier Id
        /// </summary>
        [DataMember]
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Gets or sets date of last modification
        /// </summary>
        [DataMember]
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Gets or sets Trak tip.
        /// </summary>
        [DataMember]
        public string TrakTip { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Trak tip is advanced only.
        /// </summary>
        [DataMember]
        public bool? IsTrakTipAdvancedOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is active.
        /// </summary>
        [DataMember]
        public bool IsActive { get; set; }
    }
}
