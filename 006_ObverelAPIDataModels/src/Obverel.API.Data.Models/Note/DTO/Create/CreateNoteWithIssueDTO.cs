/*
 * Same as CreateNoteDTO without IssueNumber and the email flag: the inherited note fields plus
 * optional creation stamps.
 */
#region UsingDirectives

using Obverel.API.Data.Models.Infrastructure.Attributes;
using System;
using System.Runtime.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class CreateNoteWithIssueDTO : NoteDTOPropertiesBase
    {
        #region Properties

        [DataMember]
        public DateTime? CreatedDate { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        #endregion        
    }
}
