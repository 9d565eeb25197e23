/*
 * Carries a note edit: NoteID picks the note, and IssueNumber, modification stamps and an
 * email-suppression flag travel with the inherited note fields. ID mirrors NoteID for
 * IEntityCommon callers and is left out of serialization.
 */
#region UsingDirectives

using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class UpdateNoteDTO : NoteDTOPropertiesBase, IEntityCommon
    {
        #region Properties

        [DataMember]
        public int NoteID { get; set; }

        [DataMember]
        public int IssueNumber { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }

        [DataMember]
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Defaults to false when the payload leaves it out.
        /// </summary>
        [DataMember]
        public bool ShouldSuppressEmail { get; set; }

        #endregion

        #region Members from IEntityCommon

        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            get => NoteID;
            set => NoteID = value;
        }

        #endregion        
    }
}
