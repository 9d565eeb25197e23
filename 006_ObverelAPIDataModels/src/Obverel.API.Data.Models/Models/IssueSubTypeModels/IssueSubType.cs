/*
 * Defines four issue sub-type entity classes that share the same columns, plus EF6 fluent mappings
 * for the second and third to the tables IssueSubTypes2 and IssueSubTypes3. Each constructor
 * stamps CreatedDate with local construction time. IssueSubType points upward through IssueTypeID,
 * while IssueSubType2, 3 and 4 each carry a required ParentID. These mappings declare no
 * relationships, so those links are plain integers that the caller must keep consistent. The
 * configuration classes are internal and only take effect once a model builder registers them.
 */
using Obverel.API.Data.Models.Infrastructure;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obverel.API.Data.Models.Models.IssueSubTypeModels
{
    using System;

    public class IssueSubType : Entity
    {
        public int IssueSubTypeID { get; set; }
        /// <summary>
        /// Plain integer reference to an issue type; nothing in this class checks that the
        /// referenced row exists.
        /// </summary>
        public int IssueTypeID { get; set; }
        /// <summary>
        /// The trailing underscore is needed because C# forbids a member from having the same name
        /// as its enclosing class.
        /// </summary>
        public string IssueSubType_ { get; set; }
        public Nullable<float> DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public string TrakTip { get; set; }
        public Nullable<bool> TrakTipAdvancedOnly { get; set; }
        public Nullable<bool> Inactive { get; set; }

        public IssueSubType()
        {
            // Local time of the host, not UTC; when EF loads a row it runs this constructor first,
            // then overwrites the value with the stored column, including a stored null.
            this.CreatedDate = DateTime.Now;
        }
    }
    public class IssueSubType2 : Entity
    {
        public int IssueSubType2ID { get; set; }
        /// <summary>
        /// Not nullable and required in the mapping, so an entity saved without setting it stores
        /// 0.
        /// </summary>
        public int ParentID { get; set; }
        /// <summary>
        /// The underscore follows the same naming rule as IssueSubType_; the mapping binds it to
        /// the IssueSubType2 column.
        /// </summary>
        public string IssueSubType2_ { get; set; }
        public Nullable<float> DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public Nullable<bool> Inactive { get; set; }
        public string TrakTip { get; set; }
        public Nullable<bool> TrakTipAdvancedOnly { get; set; }

        public IssueSubType2()
        {
            this.CreatedDate = DateTime.Now;
        }
    }
}
namespace Obverel.API.Data.Models.Models.IssueSubTypeModels
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;

    internal class IssueSubType2Configuration : EntityTypeConfiguration<IssueSubType2>
    {
        /// <summary>
        /// A parameterless `new IssueSubType2Configuration()` resolves to this overload rather than
        /// the optional-parameter one, so it always targets the dbo schema.
        /// </summary>
        public IssueSubType2Configuration() : this("dbo") { }
        /// <summary>
        /// The schema is prefixed to the table name, and EF6 splits a dotted name such as
        /// dbo.IssueSubTypes2 into schema and table.
        /// </summary>
        public IssueSubType2Configuration(string schema = "dbo")
        {
            //Table & Column Mappings

            ToTable(schema + ".IssueSubTypes2");
            this.HasKey(x => x.IssueSubType2ID);
            // Identity means the database assigns the key on insert and EF reads it back, so any
            // value set before saving a new row is not sent.
            this.Property(x => x.IssueSubType2ID).HasColumnName("IssueSubType2ID").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.ParentID).HasColumnName("ParentID").IsRequired();
            // Binds the underscored property to its column; with EF validation on, values longer
            // than 50 characters are rejected on save.
            this.Property(x => x.IssueSubType2_).HasColumnName("IssueSubType2").IsOptional().HasMaxLength(50);
            this.Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            this.Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            // Optional in the mapping, yet the constructor fills it, so a new row stores null only
            // if the caller clears it.
            this.Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            this.Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            this.Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
            this.Property(x => x.Inactive).HasColumnName("Inactive").IsOptional();
            // TrakTip allows up to 1073741823 characters, against 50 for the name and user
            // columns.
            this.Property(x => x.TrakTip).HasColumnName("TrakTip").IsOptional().HasMaxLength(1073741823);
            this.Property(x => x.TrakTipAdvancedOnly).HasColumnName("TrakTipAdvancedOnly").IsOptional();
        }
    }
}
namespace Obverel.API.Data.Models.Models.IssueSubTypeModels
{
    using System;
    public class IssueSubType3 : Entity
    {
        public int IssueSubType3ID { get; set; }
        public int ParentID { get; set; }
        /// <summary>
        /// Underscored for the same reason as IssueSubType_.
        /// </summary>
        public string IssueSubType3_ { get; set; }
        public Nullable<float> DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public Nullable<bool> Inactive { get; set; }
        public string TrakTip { get; set; }
        public Nullable<bool> TrakTipAdvancedOnly { get; set; }
        public IssueSubType3()
        {
            this.CreatedDate = DateTime.Now;
        }
    }
}
namespace Obverel.API.Data.Models.Models.IssueSubTypeModels
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;

    internal class IssueSubType3Configuration : EntityTypeConfiguration<IssueSubType3>
    {
        public IssueSubType3Configuration() : this("dbo") { }
        public IssueSubType3Configuration(string schema = "dbo")
        {
            //Table & Column Mappings

            ToTable(schema + ".IssueSubTypes3");
            this.HasKey(x => x.IssueSubType3ID);
            // Same identity key rule as the second level: the database numbers new rows.
            this.Property(x => x.IssueSubType3ID).HasColumnName("IssueSubType3ID").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.ParentID).HasColumnName("ParentID").IsRequired();
            // Maps IssueSubType3_ to the IssueSubType3 column, limited to 50 characters.
            this.Property(x => x.IssueSubType3_).HasColumnName("IssueSubType3").IsOptional().HasMaxLength(50);
            this.Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            this.Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            this.Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            this.Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            this.Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
            this.Property(x => x.Inactive).HasColumnName("Inactive").IsOptional();
            this.Property(x => x.TrakTip).HasColumnName("TrakTip").IsOptional().HasMaxLength(1073741823);
            this.Property(x => x.TrakTipAdvancedOnly).HasColumnName("TrakTipAdvancedOnly").IsOptional();
        }
    }
}
namespace Obverel.API.Data.Models.Models.IssueSubTypeModels
{
    using System;

    public class IssueSubType4 : Entity
    {
        public int IssueSubType4ID { get; set; }
        public int ParentID { get; set; }
        public string IssueSubType4_ { get; set; }
        public Nullable<float> DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public Nullable<bool> Inactive { get; set; }
        public string TrakTip { get; set; }
        public Nullable<bool> TrakTipAdvancedOnly { get; set; }
        public IssueSubType4()
        {
            this.CreatedDate = DateTime.Now;
        }
    }
}
