/*
 * Holds a note on an issue. It can be tied to a contract, carries flags for private, description
 * and rich text, and has creation and modification audit fields plus optional time, start and stop
 * values.
 */
using System;

namespace Obverel.Domain.Models.Notes
{
    public class Note 
    {
        public int IssueNumber { get; set; }
        public int? ContractId { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsDescription { get; set; }
        public bool IsRichText { get; set; }
        public DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string? ModifiedBy { get; set; }

        public double? NoteTime { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? StopDate { get; set; }

        public string NoteText { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy of the runtime type, so cloning a subclass instance
        /// returns that subclass, and any reference-type members it adds are shared with the
        /// original.
        /// </summary>
        public Note Clone()
        {
            return (Note)this.MemberwiseClone();
        }

    }
}
