/*
 * Declares the sub-status lookup entity and its Entity Framework 6 fluent mapping. The constructor
 * stamps CreatedDate with the local time, and the configuration maps the properties to columns in
 * a schema-qualified table. Unlike the other tables mapped in this set of files, this table name
 * is singular.
 */
using Obverel.API.Data.Models.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Obverel.API.Data.Models.Models.SubStatusModels
{
    public class SubStatus:Entity
    {
        public int SubStatusID { get; set; }
        public string SubStatus_ { get; set; }
        /// <summary>
        /// Nullable, unlike the required PriorityOrder on Priority, so rows may have no position
        /// and callers that sort by it must handle null.
        /// </summary>
        public double? DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        
        public SubStatus()
        {
            CreatedDate = DateTime.Now;
        }
        
    }
    class SubStatusConfiguration : EntityTypeConfiguration<SubStatus>    {
        public SubStatusConfiguration() : this("dbo") { }
        public SubStatusConfiguration(string schema = "dbo")
        {
            // With the default schema this becomes "dbo.SubStatus"; the schema text is
            // concatenated unchecked, so any value passed in reaches the table name as it is.
            ToTable(schema + ".SubStatus");
            HasKey(x => x.SubStatusID);

            Property(x => x.SubStatusID).HasColumnName(@"SubStatusID").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.SubStatus_).HasColumnName(@"SubStatus").IsOptional().HasMaxLength(50);
            Property(x => x.DisplayOrder).HasColumnName(@"DisplayOrder").IsOptional();
            Property(x => x.CreatedBy).HasColumnName(@"CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName(@"CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName(@"ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName(@"ModifiedDate").IsOptional();
        }
    }
}
