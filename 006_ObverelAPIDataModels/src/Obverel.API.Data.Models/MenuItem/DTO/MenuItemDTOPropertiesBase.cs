/*
 * Abstract base holding the four menu item fields that derived menu item DTOs share. Each field is
 * marked as a data member, so the data contract serializer writes it with no XML namespace.
 */
#region Using Directives

using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Xml.Serialization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public abstract class MenuItemDTOPropertiesBase : MenuItemDTOBase
    {
        #region Properties

        /// <summary>
        /// ReadMenuItemDTO also exposes this value as ID.
        /// </summary>
        [DataMember]
        public int MenuItemID { get; set; }

        [DataMember]
        public int MenuID { get; set; }

        [DataMember]
        public string MenuName { get; set; }

        [DataMember]
        public string MenuPage { get; set; }
        #endregion
    }
}
