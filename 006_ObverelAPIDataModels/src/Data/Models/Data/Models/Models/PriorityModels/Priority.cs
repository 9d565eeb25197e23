/*
 * Declares the priority entity and its Entity Framework 6 fluent mapping to the Priorities table
 * in a chosen schema. The constructor stamps CreatedDate with the local time. The configuration
 * fixes the key, the column names and the string lengths that the entity properties must fit.
 */
using Obverel.API.Data.Models.Infrastructure;
using System.Data.Entity.ModelConfiguration;
using System;

namespace Obverel.API.Data.Models.Models.PriorityModels
{
    public class Priority : Entity
    {
        public int PriorityID { get; set; }
        /// <summary>
        /// The trailing underscore is needed because C# forbids a member named like its enclosing
        /// class, and the mapping below renames it to the Priority column.
        /// </summary>
        public string Priority_ { get; set; }
        public double PriorityOrder { get; set; }
        public string Message { get; set; }
        public string Color { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        
        public Priority()
        {
            CreatedDate = DateTime.Now;
        }
        
    }
    /// <summary>
    /// With no access modifier the class is internal, so only this assembly can register it with a
    /// model builder; a call with no arguments picks the parameterless overload, which passes
    /// "dbo".
    /// </summary>
    class PriorityConfiguration : EntityTypeConfiguration<Priority>
    {
        public PriorityConfiguration() : this("dbo") { }
        public PriorityConfiguration(string schema = "dbo")
        {
            ToTable(schema + ".Priorities");
            HasKey(x => x.PriorityID);

            // Identity means the database assigns the key on insert, so any PriorityID set on a
            // new object is not used as the stored key.
            Property(x => x.PriorityID).HasColumnName(@"PriorityID").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.Priority_).HasColumnName(@"Priority").IsOptional().HasMaxLength(50);
            Property(x => x.PriorityOrder).HasColumnName(@"PriorityOrder").IsRequired();
            Property(x => x.Message).HasColumnName(@"Message").IsOptional().HasMaxLength(256);
            Property(x => x.Color).HasColumnName(@"Color").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedBy).HasColumnName(@"CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName(@"CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName(@"ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName(@"ModifiedDate").IsOptional();
        }
    }
}
