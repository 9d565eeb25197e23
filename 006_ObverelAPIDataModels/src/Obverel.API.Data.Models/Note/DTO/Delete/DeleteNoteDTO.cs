/*
 * Note DTO whose one added data member is NoteID, serialized with an empty contract namespace.
 */
#region UsingDirectives

using Obverel.API.Data.Models.Infrastructure.Attributes;
using System.Runtime.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class DeleteNoteDTO : NoteDTOBase
    {
        #region Properties

        [DataMember]
        public int NoteID { get; set; }

        #endregion        
    }
}
