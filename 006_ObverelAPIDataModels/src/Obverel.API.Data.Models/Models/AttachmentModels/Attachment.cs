/*
 * Maps attachment rows to dbo.Attachments through Entity Framework's fluent configuration. The
 * common ID property is an alias over AttachmentID, and only the key and three string lengths are
 * configured explicitly.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Models.AttachmentModels
{
    /// <summary>
    /// A file attached to an issue (table dbo.Attachments); the file itself is stored under FileName in the attachments folder.
    /// </summary>
    public class Attachment : Entity, IEntityCommon
    {
        /// <summary>
        /// NotMapped keeps EF from looking for an ID column. Reads and writes go straight to
        /// AttachmentID, so setting ID to 5 sets AttachmentID to 5.
        /// </summary>
        [NotMapped]
        public int ID { get { return AttachmentID; } set { AttachmentID = value; } }

        public int AttachmentID { get; set; }
        /// <summary>
        /// Has the same name as Issue's key property, but no navigation property or foreign key is
        /// configured for it here.
        /// </summary>
        public int IssueNbr { get; set; }
        public string FileName { get; set; }
        public string OrigFileName { get; set; }
        public int? FileSize { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string FileHash { get; set; }
        public int? FileHashVersion { get; set; }
    }

    internal class AttachmentConfiguration : EntityTypeConfiguration<Attachment>
    {
        public AttachmentConfiguration()
        {
            ToTable("dbo.Attachments");
            HasKey(x => x.AttachmentID);
            // With Identity, the database assigns the key on insert, and EF reads it back after
            // saving.
            Property(x => x.AttachmentID).HasColumnName("AttachmentID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // FileName and OrigFileName are limited to 255 characters and CreatedBy to 50.
            // FileHash has no length limit in this configuration.
            Property(x => x.FileName).HasMaxLength(255);
            Property(x => x.OrigFileName).HasMaxLength(255);
            Property(x => x.CreatedBy).HasMaxLength(50);
        }
    }
}
