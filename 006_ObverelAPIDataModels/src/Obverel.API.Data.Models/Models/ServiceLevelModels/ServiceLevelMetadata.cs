/*
 * Holds the empty metadata class named by ServiceLevel's MetadataType attribute, and the fluent
 * configuration that maps ServiceLevel to the ServiceLevels table with SLID as its
 * database-generated key. The lengths and nullability set here mirror the column notes written
 * beside ServiceLevel's properties.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obverel.API.Data.Models.Models.ServiceLevelModels
{
    public class ServiceLevelMetadata
    {
        public ServiceLevelMetadata()
        {

        }
    }

    /// <summary>
    /// Fluent API model configuration
    /// </summary>
    internal class ServiceLevelConfiguration : EntityTypeConfiguration<ServiceLevel>
    {
        public ServiceLevelConfiguration()
            : this(schema: "dbo")
        {
            
        }

        public ServiceLevelConfiguration(string schema = "dbo")
        {
            // With the default schema this resolves to "dbo.ServiceLevels", just as the Issue
            // configuration does.
            ToTable(schema + ".ServiceLevels");
            
            HasKey(x => x.SLID);

            Property(x => x.SLID)
                .HasColumnName("SLID")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // The property has a trailing underscore because C# forbids a member named like its
            // enclosing class. HasColumnName maps it back to the ServiceLevel column, the only
            // required column besides the key.
            Property(x => x.ServiceLevel_)
                .HasColumnName("ServiceLevel")
                .IsRequired()
                .HasMaxLength(100);
            Property(x => x.DisplayOrder)
                .HasColumnName("DisplayOrder")
                .IsOptional();
            Property(x => x.Comment)
                .HasColumnName("Comment")
                .IsOptional()
                .HasMaxLength(256);
            Property(x => x.CreatedBy)
                .HasColumnName("CreatedBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.CreatedDate)
                .HasColumnName("CreatedDate")
                .IsOptional();
            Property(x => x.ModifiedBy)
                .HasColumnName("ModifiedBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.ModifiedDate)
                .HasColumnName("ModifiedDate")
                .IsOptional();
            // Inactive is optional, so a NULL column reads back as null rather than false.
            Property(x => x.Inactive)
                .HasColumnName("Inactive")
                .IsOptional();
        }
    }
}
