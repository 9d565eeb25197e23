/*
 * Maps menu entries to dbo.MenuItems, keyed by an identity RecordID that ID aliases.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Data.Extensions;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Models.MenuItemModels
{
    /// <summary>
    /// An entry of an application menu (table dbo.MenuItems).
    /// </summary>
    [CustomEntityIdPropertyName("RecordID")]
    public class MenuItem : Entity, IEntityCommon
    {
        /// <summary>
        /// The class attribute CustomEntityIdPropertyName also names RecordID, so that attribute
        /// and this alias point at the same key.
        /// </summary>
        [NotMapped]
        public int ID { get { return RecordID; } set { RecordID = value; } }

        public int RecordID { get; set; }
        public int MenuID { get; set; }
        public string MenuName { get; set; }
        public string MenuPage { get; set; }
    }

    internal class MenuItemConfiguration : EntityTypeConfiguration<MenuItem>
    {
        public MenuItemConfiguration()
        {
            ToTable("dbo.MenuItems");
            HasKey(x => x.RecordID);
            // Only the key is configured, so MenuName and MenuPage have no length limit here.
            Property(x => x.RecordID).HasColumnName("RecordID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
