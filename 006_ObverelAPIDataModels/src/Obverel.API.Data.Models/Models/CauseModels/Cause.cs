/*
 * Maps issue causes to dbo.Causes. The property is named Cause_ because a C# member cannot share
 * the name of its enclosing type, and the configuration maps it back to the column Cause.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Models.CauseModels
{
    /// <summary>
    /// An issue cause (table dbo.Causes).
    /// </summary>
    public class Cause : Entity, IEntityCommon
    {
        /// <summary>
        /// An unmapped alias of CauseID, so generic code working through IEntityCommon can read and
        /// set the key.
        /// </summary>
        [NotMapped]
        public int ID { get { return CauseID; } set { CauseID = value; } }

        public int CauseID { get; set; }
        public string Cause_ { get; set; }
        public double? DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }

    internal class CauseConfiguration : EntityTypeConfiguration<Cause>
    {
        public CauseConfiguration()
        {
            ToTable("dbo.Causes");
            HasKey(x => x.CauseID);
            Property(x => x.CauseID).HasColumnName("CauseID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Marks the text as required in the model, with at most 50 characters, under its real
            // column name.
            Property(x => x.Cause_).HasColumnName("Cause").IsRequired().HasMaxLength(50);
        }
    }
}
