/*
 * Holds the note fields that the create, update and read note DTOs all inherit: the text and two
 * flags.
 */
#region UsingDirectives
using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Xml.Serialization;
#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class NoteDTOPropertiesBase : NoteDTOBase
    {
        #region Properties

        /// <summary>
        /// IsNullable makes XmlSerializer write a nil element for a null NoteText rather than
        /// leaving the element out.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlElement(IsNullable = true)]
        public string NoteText { get; set; }

        [DataMember]
        public bool IsPrivate { get; set; }

        [DataMember]
        public bool IsRichText { get; set; }
        
        #endregion
    }
}
