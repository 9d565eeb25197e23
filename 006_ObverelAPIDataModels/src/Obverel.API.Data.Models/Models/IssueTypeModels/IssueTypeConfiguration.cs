/*
 * Maps IssueType to the IssueTypes table in the given schema, which defaults to dbo, with a
 * database-generated integer key and two required data columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using Obverel.API.Data.Models.Models.IssueTypeModels;

namespace Obverel.API.Data.Models.Models.IssueTypeModels
{
    internal class IssueTypeConfiguration : EntityTypeConfiguration<IssueType>
    {
        public IssueTypeConfiguration() : this("dbo") { }
        public IssueTypeConfiguration(string schema = "dbo")
        {
            //Table & Column Mappings

            ToTable(schema + ".IssueTypes");
            this.HasKey(x => x.IssueTypeID);
            Property(x => x.IssueTypeID).HasColumnName("IssueTypeID").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Required to match the non-nullable float property; an unset value is saved as 0.
            Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsRequired();
            // The only required string in this mapping: a null IssueType_ is rejected on save, and
            // values are limited to 50 characters.
            Property(x => x.IssueType_).HasColumnName("IssueType").IsRequired().HasMaxLength(50);
            Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
            Property(x => x.Inactive).HasColumnName("Inactive").IsOptional();
            Property(x => x.TrakTip).HasColumnName("TrakTip").IsOptional().HasMaxLength(1073741823);
            Property(x => x.TrakTipAdvancedOnly).HasColumnName("TrakTipAdvancedOnly").IsOptional();
            // CustomScreenID is a nullable integer, and no relationship is configured for it here.
            Property(x => x.CustomScreenID).HasColumnName("CustomScreenID").IsOptional();
        }
    }
}
