/*
 * Maps user-defined field rows to an Entity Framework entity and configures their table. UDField
 * holds the display name, the Private flag, an optional width and reference number, and audit
 * fields, and its constructor stamps CreatedDate. UDFieldConfiguration tells the model builder the
 * table, identity key, required columns and lengths.
 */
using Obverel.API.Data.Models.Data.Extensions;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Xml.Serialization;

namespace Obverel.API.Data.Models.Models.UserDefinedFieldModels
{
    [MetadataTypeAttribute(typeof(UDFieldMetadata))]
    [CustomEntityIdPropertyName("UDFieldsID")]
    public class UDField : Entity, IEntityCommon
    {
        /// <summary>
        /// Not mapped; reads and writes UDFieldsID.
        /// </summary>
        [NotMapped]
        public int ID { get { return UDFieldsID;  } set { UDFieldsID = value;  } }

        public int UDFieldsID { get; set; }
        public int UDFKeyID { get; set; }
        public string DisplayName { get; set; }
        public bool Private { get; set; }
        public int? TextDisplayWidth { get; set; }
        public int? ReferenceNbr { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public UDField()
        {
            // Uses the server's local time at construction, not at save. EF also calls this
            // constructor when it loads a row and then overwrites CreatedDate with the stored
            // value, so a row whose column is NULL still loads as null.
            CreatedDate = DateTime.Now;
        }
    }
    
    public class UDFieldMetadata
    {
    }

    internal class UDFieldConfiguration : EntityTypeConfiguration<UDField>
    {
        public UDFieldConfiguration() : this("dbo") { }

        public UDFieldConfiguration(string schema = "dbo")
        {
            ToTable(schema + ".UDFields");
            HasKey(x => x.UDFieldsID);

            Property(x => x.UDFieldsID).HasColumnName("UDFieldsID").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.UDFKeyID).HasColumnName("UDFKeyID").IsRequired();
            // DisplayName and Private are NOT NULL columns, so a saved UDField needs a name of at
            // most 50 characters and a flag value.
            Property(x => x.DisplayName).HasColumnName("DisplayName").IsRequired().HasMaxLength(50);
            Property(x => x.Private).HasColumnName("Private").IsRequired();
            Property(x => x.TextDisplayWidth).HasColumnName("TextDisplayWidth").IsOptional();
            Property(x => x.ReferenceNbr).HasColumnName("ReferenceNbr").IsOptional();
            Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
        }
    }
}
