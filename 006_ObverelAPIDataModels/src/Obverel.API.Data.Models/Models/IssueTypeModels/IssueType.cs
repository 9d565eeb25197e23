/*
 * Holds one issue type row; a new instance starts active and has CreatedDate set to local
 * construction time.
 */
namespace Obverel.API.Data.Models.Models.IssueTypeModels
{
    using System;
    using Obverel.API.Data.Models.Infrastructure;

    public class IssueType : Entity
    {
        public int IssueTypeID { get; set; }
        /// <summary>
        /// Unlike the sub-type classes, DisplayOrder is a non-nullable float here and defaults to 0
        /// if never set.
        /// </summary>
        public float DisplayOrder { get; set; }
        public string IssueType_ { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public Nullable<bool> Inactive { get; set; }
        public string TrakTip { get; set; }
        public Nullable<bool> TrakTipAdvancedOnly { get; set; }
        public Nullable<int> CustomScreenID { get; set; }

        public IssueType()
        {
            this.CreatedDate = DateTime.Now;
            this.Inactive = false;
        }
    }
}
