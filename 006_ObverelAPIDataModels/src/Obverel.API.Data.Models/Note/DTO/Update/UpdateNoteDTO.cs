#region UsingDirectives

using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Infrastructure.Validation.Validators;
using Obverel.API.Data.Models.Infrastructure.Validation.Validators.ForExtensions.ValidatableTypeExtensions;
using System;
using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.DataAnnotations.HtmlEncoded;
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
