/*
 * Carries a new note: the inherited note text and flags, the IssueNumber it belongs to, optional
 * creation stamps and an email-suppression flag.
 */
#region UsingDirectives

using Obverel.API.Data.Models.Infrastructure.Attributes;
using System;
using System.Runtime.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class CreateNoteDTO : NoteDTOPropertiesBase
    {
        #region Properties

        /// <summary>
        /// Not nullable, so an absent element leaves 0.
        /// </summary>
        [DataMember]
        public int IssueNumber { get; set; }

        [DataMember]
        public DateTime? CreatedDate { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// A plain bool, so it is false when the payload leaves it out.
        /// </summary>
        [DataMember]
        public bool ShouldSuppressEmailForCreateOperation { get; set; }

        #endregion
    }
}
