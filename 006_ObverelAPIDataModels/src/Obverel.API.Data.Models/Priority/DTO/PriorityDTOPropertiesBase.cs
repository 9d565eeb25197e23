/*
 * Holds the priority fields that ReadPriorityDTO builds on: name, display order, message and
 * color, with no trimming or limits.
 */
#region UsingDirectives

using System.Runtime.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class PriorityDTOPropertiesBase : PriorityDTOBase
    {
        #region Properties
        [DataMember]
        public string PriorityName { get; set; }

        /// <summary>
        /// A double, so an order of 1.5 can sit between 1 and 2; when absent it is 0.
        /// </summary>
        [DataMember]
        public double DisplayOrder { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Color { get; set; }

        #endregion
    }
}
