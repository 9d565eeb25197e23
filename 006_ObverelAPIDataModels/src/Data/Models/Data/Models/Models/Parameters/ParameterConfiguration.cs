/*
 * Maps the Parameter entity with Entity Framework to a Parameters table, keyed by parameter name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Obverel.API.Data.Models.Models.Parameters
{
    class ParameterConfiguration : EntityTypeConfiguration<Parameter>
    {
        public ParameterConfiguration() : this("dbo") { }

        public ParameterConfiguration(string schema = "dbo")
        {
            // The schema is prefixed to the table name, so the default gives "dbo.Parameters".
            ToTable(schema + ".Parameters");
            HasKey(x => x.ParameterName);

            // The key is stored in a column named "Parameter" and is never generated by the
            // database, so callers must supply each name.
            Property(x => x.ParameterName).HasColumnName(@"Parameter").IsRequired().HasMaxLength(50).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            Property(x => x.ParameterValue).HasColumnName(@"ParameterValue").IsOptional().HasMaxLength(1000);
        }
    }
}
