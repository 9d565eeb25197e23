/*
 * Maps issue classes to dbo.Classes in the same way as Cause. Class_ is renamed to the column
 * Class, and ID is an unmapped alias of ClassID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Models.ClassModels
{
    /// <summary>
    /// An issue class (table dbo.Classes).
    /// </summary>
    public class Class : Entity, IEntityCommon
    {
        [NotMapped]
        public int ID { get { return ClassID; } set { ClassID = value; } }

        /// <summary>
        /// The identity key; ID reads and writes this value.
        /// </summary>
        public int ClassID { get; set; }
        public string Class_ { get; set; }
        public double? DisplayOrder { get; set; }
        /// <summary>
        /// Nullable, so null is a third state that callers must handle apart from true and false.
        /// </summary>
        public bool? Inactive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }

    internal class ClassConfiguration : EntityTypeConfiguration<Class>
    {
        public ClassConfiguration()
        {
            ToTable("dbo.Classes");
            HasKey(x => x.ClassID);
            Property(x => x.ClassID).HasColumnName("ClassID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // The trailing underscore exists only because a member cannot be named Class inside
            // class Class, and HasColumnName restores the column name.
            Property(x => x.Class_).HasColumnName("Class").IsRequired().HasMaxLength(50);
        }
    }
}
